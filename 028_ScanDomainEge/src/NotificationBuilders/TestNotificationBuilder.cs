/*
 * Chooses which scan-result notifications apply to a test auditorium and turns the collected scan
 * statistics into report items. BuildCheckList fills the inherited CheckList with codes, each
 * paired with the state it should carry, and adds extra codes based on the blank set type and the
 * auditorium's module type. It must run before BuildReport, which walks that list and calls
 * GetStatCount for each code. BuildReport is a lazy iterator, so its checks run only as the caller
 * enumerates it and read the counts at that moment. Each checklist entry yields at most one item
 * per enumeration, and only when its count condition holds.
 */
using System.Collections.Generic;
using ExamManagement.Domain.Shared.Enums;
using Kim.Common.Infrastructure.Enums;
using Kim.Extension;
using Scan.Domain.Notifications;
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models.Notifications;
using Scheduler.Core.Enums;

namespace Scan.Domain.Ege.NotificationBuilders;

/// <summary>
/// Every check this builder adds carries the ScanningFinish state, unlike the voice and written
/// builders, which mark several codes as NoAction.
/// </summary>
public class TestNotificationBuilder : NotificationBuilder
{
    /// <summary>
    /// Returns the same builder, so a caller can chain straight into BuildReport.
    /// </summary>
    public override NotificationBuilder BuildCheckList()
    {
        CheckList.Add(NotificationCode.UnknownImageType, NotificationState.ScanningFinish)
            .Add(NotificationCode.ZeroQr, NotificationState.ScanningFinish);

        // EmptyDboBlank is checked only for ordinary blank sets. For Broken, Additional or Unknown
        // sets the entry is left out, so having no Main pages raises nothing for them.
        if (BlankSetType is not BlankSetType.Broken and not BlankSetType.Additional and not BlankSetType.Unknown)
            CheckList.Add(NotificationCode.EmptyDboBlank, NotificationState.ScanningFinish);

        CheckList
            .Add(NotificationCode.ImperfectWorkDetected, NotificationState.ScanningFinish)
            .Add(NotificationCode.MissingRequierdForm, NotificationState.ScanningFinish)
            .Add(NotificationCode.BlankOtherAudience, NotificationState.ScanningFinish)
            .Add(NotificationCode.OtherRegionOrAuditorium, NotificationState.ScanningFinish)
            .Add(NotificationCode.ZeroQrNull, NotificationState.ScanningFinish)
            .Add(NotificationCode.ZeroCodeNull, NotificationState.ScanningFinish)
            .Add(NotificationCode.BlankGeometryError, NotificationState.ScanningFinish)
            .Add(NotificationCode.NotRecognize, NotificationState.ScanningFinish);

        // The module type adds its own checks: Hstore gets the other-Gexam and headquarters-form
        // checks, and Video gets the missing-form and missing-page checks. Any other module type
        // gets none of these four, so BuildReport finds no entry for them.
        switch (Auditory.ModuleType)
        {
            case ModuleType.Hstore:
                CheckList.Add(NotificationCode.OtherGexamCode, NotificationState.ScanningFinish)
                    .Add(NotificationCode.HeadquarterBlank, NotificationState.ScanningFinish);
                break;

            case ModuleType.Video:
                CheckList.Add(NotificationCode.MissingForm, NotificationState.ScanningFinish)
                    .Add(NotificationCode.BlankPageMissing, NotificationState.ScanningFinish);
                break;
        }

        return this;
    }

    /// <summary>
    /// Calling this method evaluates nothing until the result is enumerated. Every case reads its
    /// counters afresh, so enumerating twice after the statistics change can give different items.
    /// </summary>
    public override IEnumerable<NotificationItem> BuildReport()
    {
        // With no scanned images at all, a single EmptyImage item is returned and the checklist is
        // skipped, so checks such as ZeroQr never also report in that case.
        if (GetStatCount(ScanStats.Total) == 0)
        {
            yield return new NotificationItem()
            {
                Code = NotificationCode.EmptyImage,
                State = NotificationState.ScanningFinish,
                Message = "Нет отсканированных изображений"
            };
            yield break;
        }

        // A code in CheckList that has no case below produces no item, since the switch has no
        // default branch.
        foreach (var item in CheckList)
        {
            switch (item.Key)
            {
                case NotificationCode.ZeroQr:
                    int qrCount = GetStatCount(ScanStats.NotQr);
                    int codeCount = GetStatCount(ScanStats.NotCode);
                    int pdfCount = GetStatCount(ScanStats.Pdf);
                    int decryptionPagesCount = GetStatCount(ScanStats.DecryptionPage);
                    // Reports missing blanks only when the QR, code, PDF and decryption-page
                    // counts sum to zero. For example, 0+0+0+0 yields the item, while a single PDF
                    // page (0+0+1+0) suppresses it.
                    if (qrCount + codeCount + pdfCount + decryptionPagesCount == 0)
                    {
                        yield return new NotificationItem()
                        {
                            Code = item.Key,
                            State = item.Value,
                            Message = "Отсутствуют отсканированные бланки"
                        };
                    }

                    break;

                case NotificationCode.ImperfectWorkDetected:

                    int overallCount = GetStatCount(ScanStats.Overall);
                    // Both counts must be positive, so Overall=3 with OverallAccordance=0 yields
                    // nothing.
                    if (overallCount > 0 && GetStatCount(ScanStats.OverallAccordance) > 0)
                        yield return new NotificationItem()
                        {
                            Code = item.Key,
                            State = item.Value,
                            Message = "Обнаружены неполные работы"
                        };

                    break;

                case NotificationCode.EmptyImage:
                    // Images counted under Common are reported with their count, e.g. 4 ends the
                    // message with "4шт.".
                    int blankCount = GetStatCount(ScanStats.Common);
                    if (blankCount > 0)
                        yield return new NotificationItem()
                        {
                            Code = item.Key,
                            State = item.Value,
                            Message = $"Найдены пустые изображения: {blankCount}шт."
                        };
                    break;

                case NotificationCode.UnknownImageType:
                    // Any image in the NotCommon statistic triggers the unknown-type item with its
                    // count; zero stays silent.
                    int unknownCount = GetStatCount(ScanStats.NotCommon);
                    if (unknownCount > 0)
                        yield return new NotificationItem()
                        {
                            Code = item.Key,
                            State = item.Value,
                            Message = $"Найдены изображения неизвестного типа: {unknownCount}шт."
                        };
                    break;

                case NotificationCode.BlankOtherAudience:
                    // The NotSameAudience count is reported as blanks belonging to another
                    // subject.
                    int blankFromAnotherExamSubject = GetStatCount(ScanStats.NotSameAudience);
                    if (blankFromAnotherExamSubject > 0)
                        yield return new NotificationItem()
                        {
                            Code = item.Key,
                            State = item.Value,
                            Message = $"Найдены бланки другого предмета: {blankFromAnotherExamSubject}шт."
                        };
                    break;

                case NotificationCode.OtherRegionOrAuditorium:
                    // Per its message, the NotSameAssoc count covers blanks whose region code
                    // and/or point number disagree with the workstation settings.
                    int blankFromOtherRegions = GetStatCount(ScanStats.NotSameAssoc);
                    if (blankFromOtherRegions > 0)
                        yield return new NotificationItem()
                        {
                            Code = item.Key,
                            State = item.Value,
                            Message =
                                $"Найдены бланки, на которых код региона и/или номер ППЭ не соответствуют настройкам АРМ: {blankFromOtherRegions}шт."
                        };
                    break;

                case NotificationCode.OtherGexamCode:
                    // NotSameGexam counts the blanks the message describes as printed on another
                    // computer. This case is reached only when the Hstore module added the code.
                    int blankFromOtherGexam = GetStatCount(ScanStats.NotSameGexam);
                    if (blankFromOtherGexam > 0)
                        yield return new NotificationItem()
                        {
                            Code = item.Key,
                            State = item.Value,
                            Message = $"Обнаружены бланки, напечатанные на другом компьютере: {blankFromOtherGexam}шт."
                        };
                    break;

                case NotificationCode.EmptyDboBlank:
                    // Unlike most checks, this one fires on absence: zero Main pages produce the
                    // item.
                    if (GetStatCount(ScanStats.Main) == 0)
                        yield return new NotificationItem()
                        {
                            Code = item.Key,
                            State = item.Value,
                            Message = "Отсутствуют ДБО2"
                        };

                    break;

                case NotificationCode.BlankPageMissing:
                    // Ack pages count under the Audio form and Pin pages under the pin form for
                    // this blank set. Either positive count produces one combined item.
                    int ackCount = GetStatCount(ScanStats.Ack);
                    int pinCount = GetStatCount(ScanStats.Pin);
                    if (ackCount > 0 || pinCount > 0)
                    {
                        // The same three-way choice of pin form by BlankSetType appears in the
                        // MissingForm case, so both must change together to keep the messages
                        // consistent.
                        var pinForm = BlankSetType switch
                        {
                            BlankSetType.Additional => FormStationCodes.PinStationAdditional,
                            BlankSetType.Broken => FormStationCodes.PinStationDump,
                            _ => FormStationCodes.PinStation
                        };

                        // Only nonzero parts are listed. With ack=2 and pin=0 the message ends
                        // with the Audio description and ": 2шт."; with both positive, the two
                        // parts are joined by a comma.
                        var message = new List<string>();
                        if (ackCount > 0)
                            message.Add($"{FormStationCodes.Audio.GetDescription()}: {ackCount}шт.");

                        if (pinCount > 0)
                            message.Add($"{pinForm.GetDescription()}: {pinCount}шт.");

                        yield return new NotificationItem()
                        {
                            Code = item.Key,
                            State = item.Value,
                            Message = "Найдены не все страницы многостраничной формы: " + string.Join(", ", message)
                        };
                    }

                    break;

                case NotificationCode.MissingForm:
                    // Fires when no Plan pages were counted, naming the pin form expected for this
                    // blank set.
                    if (GetStatCount(ScanStats.Plan) == 0)
                    {
                        var message = BlankSetType == BlankSetType.Additional
                            ? FormStationCodes.PinStationAdditional.GetDescription()
                            : BlankSetType == BlankSetType.Broken
                                ? FormStationCodes.PinStationDump.GetDescription()
                                : FormStationCodes.PinStation.GetDescription();
                        yield return new NotificationItem()
                        {
                            Code = item.Key,
                            State = item.Value,
                            Message = $"Отсутствует обязательная форма: {message}"
                        };
                    }

                    break;

                case NotificationCode.MissingRequierdForm:
                    // This check reads the auditorium's own MissingRequiredForms text rather than
                    // a statistic; null or empty text produces no item.
                    if (!string.IsNullOrEmpty(Auditory.MissingRequiredForms))
                        yield return new NotificationItem()
                        {
                            Code = item.Key,
                            State = item.Value,
                            Message = $"Отсутствуют обязательные формы ППЭ: {Auditory.MissingRequiredForms}"
                        };

                    break;
                case NotificationCode.ZeroQrNull:
                    // Images on which no QR code was determined are counted under NotQrNull.
                    int qrNullCount = GetStatCount(ScanStats.NotQrNull);
                    if (qrNullCount > 0)
                        yield return new NotificationItem()
                        {
                            Code = item.Key,
                            State = item.Value,
                            Message = $"Найдены изображения, на которых не определен QR-код: {qrNullCount}шт."
                        };
                    break;

                case NotificationCode.ZeroCodeNull:
                    // Images on which no barcode was determined are counted under NotCodeNull.
                    int codeNullCount = GetStatCount(ScanStats.NotCodeNull);
                    if (codeNullCount > 0)
                        yield return new NotificationItem()
                        {
                            Code = item.Key,
                            State = item.Value,
                            Message = $"Найдены изображения, на которых не определен штрих-код: {codeNullCount}шт."
                        };
                    break;

                case NotificationCode.BlankGeometryError:
                    // Images with broken geometry are counted under Geometry.
                    int geometryErrorCount = GetStatCount(ScanStats.Geometry);
                    if (geometryErrorCount > 0)
                        yield return new NotificationItem()
                        {
                            Code = item.Key,
                            State = item.Value,
                            Message =
                                $"Найдены изображения с нарушением геометрии: {geometryErrorCount}шт."
                        };
                    break;

                case NotificationCode.NotRecognize:
                    // NotRecognized counts the images that were left unprocessed.
                    int notRecognizeCount = GetStatCount(ScanStats.NotRecognized);
                    if (notRecognizeCount > 0)
                        yield return new NotificationItem()
                        {
                            Code = item.Key,
                            State = item.Value,
                            Message = $"Найдены необработанные изображения: {notRecognizeCount}шт."
                        };
                    break;

                case NotificationCode.HeadquarterBlank:
                    // Headquarters forms are counted under Headquarter; this case is reached only
                    // for Hstore modules, through BuildCheckList.
                    int headquarterBlank = GetStatCount(ScanStats.Headquarter);
                    if (headquarterBlank > 0)
                    {
                        yield return new NotificationItem()
                        {
                            Code = item.Key,
                            State = item.Value,
                            Message = $"Найдены формы Штаба ППЭ: {headquarterBlank}шт."
                        };
                    }


                    break;
            }
        }
    }
}
