/*
 * Builds the notification list shown after a test scan. BuildCheckList fills the inherited
 * CheckList with codes, each paired with the state it reports, and picks extra codes by
 * Auditory.ModuleType. BuildReport then walks that list and turns a code into a NotificationItem
 * when its scan statistic from GetStatCount meets the code's condition. Every emitted item except
 * the zero-scan one takes its State from the check list entry, so changing a severity means
 * editing BuildCheckList. BuildCheckList must run before BuildReport is enumerated, or the loop
 * sees only what CheckList already held.
 */
namespace Scan.Domain.Dramerix.NotificationBuilders
{
    using System.Collections.Generic;
    using ExamManagement.Domain.Shared.Enums;
    using Kim.Common.Infrastructure.Enums;
    using Scan.Domain.Notifications;
    using Scan.Domain.Shared.Enums;
    using Scan.Domain.Shared.Models.Notifications;
    using Scheduler.Core.Enums;
    using Kim.Extension;

    public class TestNotificationBuilder : NotificationBuilder
    {
        /// <summary>
        /// Every code added here gets Warning except UnavailableGeometryScan, which is registered
        /// with Success.
        /// </summary>
        public override NotificationBuilder BuildCheckList()
        {
            base.CheckList.Add(NotificationCode.MismatchBlanks            , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.AbsenceBlanks             , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.BlankDbo2                 , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.IncompleteExam            , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.OuterFormBlanks           , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.PackageOfPatterns         , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.RegionAndPpeMismatch      , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.UnavailableCodeScan       , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.UnavailableQrScan         , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.UnavailableGeometryScan   , NotificationState.Success);
            base.CheckList.Add(NotificationCode.PackageWithBadFiles       , NotificationState.Warning);
            // Written adds UnAvailableAVKScan and HeadOfPpeBlankFound, and Vuz adds
            // MultipageBlankNotFound. Any other module type adds neither, so those codes never
            // appear in its report.
            switch (Auditory.ModuleType)
            {
                case ModuleType.Written:
                {
                    base.CheckList.Add(NotificationCode.UnAvailableAVKScan    , NotificationState.Warning);
                    base.CheckList.Add(NotificationCode.HeadOfPpeBlankFound   , NotificationState.Warning);
                    break;
                }
                case ModuleType.Vuz:
                {
                    base.CheckList.Add(NotificationCode.MultipageBlankNotFound, NotificationState.Warning);
                    break;
                }
            }

            return this;
        }

        /// <summary>
        /// Runs lazily as an iterator, so nothing happens until the result is enumerated, including
        /// the GetStatCount reads. Each new enumeration re-reads the current statistics. Items come
        /// out in CheckList order, and each entry yields at most one item.
        /// </summary>
        public override IEnumerable<NotificationItem> BuildReport()
        {
            // With zero scanned images the report is a single hard-coded EmptyScanList warning and
            // no check runs. Zero-count checks such as BlankDbo2 or AbsenceBlanks therefore do not
            // also fire.
            if (GetStatCount(ScanStats.TotalScanned) == 0)
            {
                yield return new NotificationItem { Code = NotificationCode.EmptyScanList, State = NotificationState.Warning, Message = "Нет отсканированных изображений"};
                yield break;
            }

            // Codes with no case below are skipped without output. Every code this class adds in
            // BuildCheckList has a case.
            foreach (var item in CheckList)
            {
                switch (item.Key)
                {
                    case NotificationCode.AbsenceBlanks:
                    {
                        var countScanOmrCurrentPpeFiles = GetStatCount(ScanStats.CurrentPpeBlankFiles);
                        var countScanOmrCurrentRegionFiles = GetStatCount(ScanStats.CurrentRegionBlankFiles);
                        var countScanOmrFederalFiles = GetStatCount(ScanStats.FederalBlankFiles);
                        // CurrentPpe, CurrentRegion and Federal blank counts are summed, so one
                        // scanned blank of any of the three kinds suppresses the warning. For
                        // example, 0 + 0 + 0 reports and 0 + 1 + 0 does not.
                        var totalCount = countScanOmrCurrentPpeFiles + countScanOmrCurrentRegionFiles + countScanOmrFederalFiles;
                        if (totalCount == 0)
                        {
                            yield return new NotificationItem
                            {
                                Code = item.Key, 
                                State = item.Value, 
                                Message = $"Отсутствуют отсканированные бланки"
                            };
                        }

                        break;
                    }
                    
                    case NotificationCode.IncompleteExam:
                    {
                        var countExamInvolvedFiles  = GetStatCount(ScanStats.ExaminationInvolvedBlankFiles); // ЭУ Задействованных в обработке
                        var countExamIncompleteFiles = GetStatCount(ScanStats.ExamIncompleteBlankFiles);

                        // Both counts must be positive. With 10 involved blanks and 0 incomplete
                        // nothing is reported, and with 0 involved an incomplete count of 3 is
                        // ignored.
                        if (countExamInvolvedFiles > 0 && countExamIncompleteFiles > 0)
                        {
                            yield return new NotificationItem
                            {
                                Code = item.Key, 
                                State = item.Value, 
                                Message = $"Обнаружены неполные работы"
                            };
                        }

                        break;
                    }

                    // Reached only if CheckList holds EmptyScanList, which BuildCheckList here
                    // does not add. It counts EmptyBlankFiles, unlike the zero-scan item yielded
                    // at the top.
                    case NotificationCode.EmptyScanList:
                    {
                        var count = GetStatCount(ScanStats.EmptyBlankFiles);
                        if (count > 0)
                        {
                            yield return new NotificationItem 
                            { 
                                Code = item.Key, 
                                State = item.Value, 
                                Message = $"Найдены пустые изображения: {count}шт."
                            };
                        }

                        break;
                    }
                    // Most cases below follow this pattern: read one ScanStats counter and yield
                    // an item quoting that count only when it is above zero. Here the counter is
                    // UndefinedBlankFiles.
                    case NotificationCode.MismatchBlanks:
                    {
                        var count = GetStatCount(ScanStats.UndefinedBlankFiles);
                        if (count > 0)
                        {
                            yield return new NotificationItem
                            {
                                Code = item.Key, 
                                State = item.Value, 
                                Message = $"Найдены изображения неизвестного типа: {count}шт."
                            };
                        }

                        break;
                    }

                    // PackageOfPatterns is driven by OtherStationBlankFiles, and its message
                    // speaks of blanks from another subject.
                    case NotificationCode.PackageOfPatterns:
                    {
                        var count = GetStatCount(ScanStats.OtherStationBlankFiles);
                        if (count > 0)
                        {
                            yield return new NotificationItem
                            {
                                Code = item.Key, 
                                State = item.Value, 
                                Message = $"Найдены бланки другого предмета: {count}шт."
                            };
                        }

                        break;
                    }

                    // Counted by BadEduOrgFiles; the message says the region code and/or PPE
                    // number on these blanks do not match the workstation settings.
                    case NotificationCode.RegionAndPpeMismatch:
                    {
                        var count = GetStatCount(ScanStats.BadEduOrgFiles);
                        if (count > 0)
                        {
                            yield return new NotificationItem
                            {
                                Code = item.Key,
                                State = item.Value,
                                Message = $"Найдены бланки, на которых код региона и/или номер ППЭ не соответствуют настройкам АРМ: {count}шт."
                            };
                        }

                        break;
                    }

                    // Added only for Written modules. It counts UnknownComputerBlankFiles, which
                    // the message describes as blanks printed on another computer.
                    case NotificationCode.UnAvailableAVKScan:
                    {
                        var count = GetStatCount(ScanStats.UnknownComputerBlankFiles);
                        if (count > 0)
                        {
                            yield return new NotificationItem
                            {
                                Code = item.Key,
                                State = item.Value,
                                Message = $"Обнаружены бланки, напечатанные на другом компьютере: {count}шт."
                            };
                        }
                        break;
                    }
                    
                    case NotificationCode.BlankDbo2:
                    {
                        // The test is inverted: a count of 0 reports and any positive count is
                        // silent.
                        if (GetStatCount(ScanStats.InvolvedDbo2Files) == 0)
                        {
                            yield return new NotificationItem 
                            { 
                                Code = item.Key, 
                                State = item.Value, 
                                Message = $"Отсутствуют ДБО2"
                            };
                        }

                        break;
                    }

                    // Added only for Vuz modules. It fires when either checkbox counter is
                    // positive and lists only the nonzero ones.
                    case NotificationCode.MultipageBlankNotFound:
                    {
                        var countScanOmrCheckbox1File = GetStatCount(ScanStats.CheckBox1FFiles);
                        var countScanOmrCheckbox2File = GetStatCount(ScanStats.CheckBox2FFiles);
                        
                        // The second counter's label depends on BlankSetType: RcoExperts uses
                        // FormOutput, Conflict uses ProtocolOfAppeal, and any other value uses
                        // ProtocolOfDetection. The first counter is always labelled FinalProtocol.
                        if (countScanOmrCheckbox1File > 0 || countScanOmrCheckbox2File > 0)
                        {
                            //работаем с многостраничными формами используемыми региональными эспертами и председателем конфликтной комиссии
                            var types = BlankSetType == BlankSetType.RcoExperts
                                ? FormStationCodes.FormOutput       
                                : BlankSetType == BlankSetType.Conflict
                                    ? FormStationCodes.ProtocolOfAppeal
                                    : FormStationCodes.ProtocolOfDetection;

                            // Example: CheckBox1FFiles 2 and CheckBox2FFiles 0 give one part, the
                            // FinalProtocol description followed by ": 2шт.". Counts of 2 and 3
                            // give two parts joined by ", ".
                            var list = new List<string>();
                            if (countScanOmrCheckbox1File > 0)
                            {
                                list.Add($"{FormStationCodes.FinalProtocol.GetDescription()}: {countScanOmrCheckbox1File}шт.");
                            }
                            if (countScanOmrCheckbox2File > 0)
                            {
                                list.Add($"{types.GetDescription()}: {countScanOmrCheckbox2File}шт.");
                            }

                            yield return new NotificationItem
                            {
                                Code = item.Key,
                                State = item.Value,
                                Message = "Найдены не все страницы многостраничной формы: " + string.Join(", ", list)
                            };
                        }

                        break;
                    }

                    case NotificationCode.OuterFormBlanks:
                    {
                        // Driven by Auditory.MissingRequiredForms text rather than a scan counter.
                        // Null or empty means nothing is reported, and any other text is appended
                        // to the message as it stands.
                        if (string.IsNullOrEmpty(Auditory.MissingRequiredForms) == false)
                        {
                            yield return new NotificationItem 
                            { 
                                Code = item.Key, 
                                State = item.Value, 
                                Message = string.Format("Отсутствуют обязательные формы ППЭ: " + Auditory.MissingRequiredForms)
                            };
                        }

                        break;
                    }
                    case NotificationCode.UnavailableCodeScan:
                    {
                        // UnavailableCodeScan counts QrNotDefinedFiles, which its message calls
                        // images with an undetermined QR code.
                        var count = GetStatCount(ScanStats.QrNotDefinedFiles);
                        if (count > 0)
                        {
                            yield return new NotificationItem 
                            { 
                                Code = item.Key, 
                                State = item.Value, 
                                Message = $"Найдены изображения, на которых не определен QR-код: {count}шт."
                            };
                        }

                        break;
                    }
                    case NotificationCode.UnavailableQrScan:
                    {
                        // UnavailableQrScan counts BarCodeNotDefinedFiles, which its message calls
                        // images with an undetermined barcode.
                        var count = GetStatCount(ScanStats.BarCodeNotDefinedFiles);
                        if (count > 0)
                        {
                            yield return new NotificationItem 
                            { 
                                Code = item.Key, 
                                State = item.Value, 
                                Message = $"Найдены изображения, на которых не определен штрих-код: {count}шт."
                            };
                        }

                        break;
                    }
                    case NotificationCode.UnavailableGeometryScan:
                    {
                        // Because BuildCheckList registers this code with Success, broken-geometry
                        // images (BrokenFiles) produce an item whose State is Success, not
                        // Warning.
                        var count = GetStatCount(ScanStats.BrokenFiles);
                        if (count > 0)
                        {
                            yield return new NotificationItem
                            { 
                                Code = item.Key, 
                                State = item.Value, 
                                Message = $"Найдены изображения с нарушением геометрии: {count}шт."
                            };
                        }

                        break;
                    }
                    case NotificationCode.PackageWithBadFiles:
                    {
                        // Counts UnformatedFiles, which the message reports as unprocessed images.
                        var count = GetStatCount(ScanStats.UnformatedFiles);
                        if (count > 0)
                        {
                            yield return new NotificationItem 
                            { 
                                Code = item.Key, 
                                State = item.Value, 
                                Message = $"Найдены необработанные изображения: {count}шт."
                            };
                        }

                        break;
                    }
                    
                    case NotificationCode.HeadOfPpeBlankFound:
                    {
                        // Added only for Written modules. It counts FrocBlankFiles, which the
                        // message calls PPE headquarters forms.
                        var count = GetStatCount(ScanStats.FrocBlankFiles);
                        if (count > 0)
                        {
                            yield return new NotificationItem 
                            { 
                                Code = item.Key, 
                                State = item.Value, 
                                Message = string.Format($"Найдены формы Штаба ППЭ: {count}шт.")
                            };
                        }
                        break;
                    }
                    
                }
            }
        }
    }
}
