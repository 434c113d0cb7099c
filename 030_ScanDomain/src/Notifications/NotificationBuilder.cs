/*
 * Turns an auditorium's scan statistics into notification items, each with a code, a severity and
 * a Russian message. A subclass fills the protected check list in BuildCheckList, and
 * NotificationService then calls BuildReport on the builder that BuildCheckList returns. Auditory
 * and BlankSetType must be set before the report is read. BuildReport walks the check list, reads
 * counts through GetStatCount, and yields an item only when that check's condition holds. Message
 * texts are virtual properties, and an ErrorStop state appends an export-forbidden suffix to most
 * of them.
 */
using Kim.Common.Infrastructure.Enums;
using Kim.Extension;
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models.Notifications;
using Scan.Domain.Shared.Models.ScanStatistic;
using Scheduler.Core.Enums;

namespace Scan.Domain.Notifications;

/// <summary>
/// Derived classes choose which checks run and at what severity; the base decides when each check
/// fires and what it says.
/// </summary>
public abstract class NotificationBuilder
{
    /// <summary>
    /// Picks the log form that the FooterMissing and AuditoryAltForms messages name: ВедДоп for
    /// AdditionalStation, ВедПодАуд for PodAuditory, otherwise Вед.
    /// </summary>
    public BlankSetType BlankSetType { get; set; }

    /// <summary>
    /// Must be set before the report is enumerated, because GetStatCount and several checks
    /// dereference it and its StatItems.
    /// </summary>
    public ScanAuditorium Auditory { get; set; }

    /// <summary>
    /// NotificationService calls BuildReport on the returned builder, so the reported checks come
    /// from that builder's CheckList.
    /// </summary>
    public abstract NotificationBuilder BuildCheckList();

    /// <summary>
    /// Maps each check code to the severity its item carries. A code absent here is never reported,
    /// and adding the same code twice throws, because Add goes through Dictionary.Add.
    /// </summary>
    protected CheckListDictionary CheckList { get; set; }

    protected NotificationBuilder()
    {
        CheckList = new CheckListDictionary();
    }

    // the check lists chain their Add calls
    protected class CheckListDictionary : Dictionary<NotificationCode, NotificationState>
    {
        /// <summary>
        /// This method hides Dictionary.Add rather than overriding it, so the chaining works only
        /// while the object is held as a CheckListDictionary.
        /// </summary>
        public new CheckListDictionary Add(NotificationCode code, NotificationState state) { base.Add(code, state); return this; }
    }

    /// <summary>
    /// This is a lazy iterator: the checks run only as the caller enumerates, and each new
    /// enumeration reads the statistics again.
    /// </summary>
    public virtual IEnumerable<NotificationItem> BuildReport()
    {
        // With no images at all, one ErrorStop EmptyImages item is returned and no configured
        // check runs, whatever severity the check list gives EmptyImages.
        if (GetStatCount(ScanStats.CountAllUnknownImages) == 0)
        {
            yield return new NotificationItem { Code = NotificationCode.EmptyImages, State = NotificationState.ErrorStop, Message = "Нет отсканированных изображений" };
            yield break;
        }

        // A code whose when-guard is false matches no case and yields nothing, and the same holds
        // for codes that have no case.
        foreach (var (c, state) in CheckList)
        {
            switch (c)
            {
                // Unlike most checks, this one fires on a zero count: CountWorks 0 yields
                // 'Отсутствуют полные работы'.
                case NotificationCode.NoFullWorks when GetStatCount(ScanStats.CountWorks) == 0:
                    yield return new NotificationItem { Code = c, State = state, Message = NoFullWorks + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty) };
                    break;
                // The 'is var x and > 0' pattern captures the count for the message and fires only
                // when it is positive; 3 empty images gives 'Найдены пустые изображения: 3шт.'.
                // Most checks below follow the same pattern.
                case NotificationCode.EmptyImages when GetStatCount(ScanStats.CountEmptyImages) is var em and > 0:
                    yield return new NotificationItem { Code = c, State = state, Message = string.Format(C0, em) + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty) };
                    break;
                case NotificationCode.AllIncompleteWorks when GetStatCount(ScanStats.CountAllIncompleteWorks) is var all and > 0:
                    yield return new NotificationItem { Code = c, State = state, Message = string.Format(C1, all) + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty) };
                    break;
                // Fires when the All1813 count is zero, naming the log form chosen by
                // BlankSetType.
                case NotificationCode.FooterMissing when GetStatCount(ScanStats.All1813) == 0:
                {
                    yield return new NotificationItem
                    {
                        Code = c,
                        State = state,
                        Message = string.Format(C2, BlankSetType == BlankSetType.AdditionalStation ? FormStationCodes.ВедДоп.GetDescription() :
                            BlankSetType == BlankSetType.PodAuditory ? FormStationCodes.ВедПодАуд.GetDescription() : FormStationCodes.Вед.GetDescription()) + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty)
                    };
                    break;
                }
                case NotificationCode.NotRecognizedImages when GetStatCount(ScanStats.CountNotRecognizedUnknownImages) is var nr and > 0:
                    yield return new NotificationItem { Code = c, State = state, Message = string.Format(C3, nr) + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty) };
                    break;
                case NotificationCode.Doubles when GetStatCount(ScanStats.CountDoubles) is var dou and > 0:
                    yield return new NotificationItem { Code = c, State = state, Message = string.Format(C4, dou) + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty) };
                    break;
                case NotificationCode.IncorrectWorks when GetStatCount(ScanStats.CountIncorrectWorks) is var inc and > 0:
                    yield return new NotificationItem { Code = c, State = state, Message = string.Format(C8, inc) + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty) };
                    break;
                // OutOfPps and Bo2Count both read the All1811 statistic, but each tests it
                // differently.
                case NotificationCode.OutOfPps when GetStatCount(ScanStats.All1811) is var outp and > 0:
                    yield return new NotificationItem { Code = c, State = state, Message = string.Format(C9, outp) + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty) };
                    break;
                // Fires on a zero All1804 count, and this message never gets the export-forbidden
                // suffix, even at ErrorStop.
                case NotificationCode.UnfilledBo2 when GetStatCount(ScanStats.All1804) == 0:
                    yield return new NotificationItem { Code = c, State = state, Message = C10 };
                    break;
                // This case has no when-guard, so it is always entered and the inner test decides.
                // Both counts can share one message: aa 2 and vd 1 give the Ауд description with
                // ': 2шт.' and the log form with ': 1шт.', joined by a comma.
                case NotificationCode.AuditoryAltForms:
                {
                    var aa = GetStatCount(ScanStats.IncompleteAuditoryForms);
                    var vd = GetStatCount(ScanStats.IncompleteLogForms);
                    if (aa > 0 || vd > 0)
                    {
                        var st = BlankSetType == BlankSetType.AdditionalStation ? FormStationCodes.ВедДоп :
                            BlankSetType == BlankSetType.PodAuditory ? FormStationCodes.ВедПодАуд : FormStationCodes.Вед;
                        List<string> msg = [];
                        if (aa > 0)
                        {
                            msg.Add((FormStationCodes.Ауд).GetDescription() + $": {aa}шт.");
                        }
                        if (vd > 0)
                        {
                            msg.Add(st.GetDescription() + $": {vd}шт.");
                        }

                        yield return new NotificationItem
                        {
                            Code = c,
                            State = state,
                            Message =
                                string.Format(C11, string.Join(", ", msg)) + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty)
                        };
                    }

                    break;
                }
                // Reads a ready-made string on the auditorium instead of a statistic; a null or
                // empty string yields nothing.
                case NotificationCode.AltFormMissing when !string.IsNullOrEmpty(Auditory.MissingRequiredForms):
                    yield return new NotificationItem { Code = c, State = state, Message = string.Format(C12, Auditory.MissingRequiredForms) + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty) };
                    break;
                case NotificationCode.BadImages when GetStatCount(ScanStats.CountBadImages) is var bi and > 0:
                    yield return new NotificationItem { Code = c, State = state, Message = string.Format(C13, bi) + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty) };
                    break;
                // Fires when the count differs from ExpectedBlanksCount in either direction, and
                // the message shows the absolute gap: 10 expected with 7 found gives 3.
                case NotificationCode.Bo2Count when GetStatCount(ScanStats.All1811) is var wr && wr != Auditory.ExpectedBlanksCount:
                    yield return new NotificationItem
                    {
                        Code = c, State = state, Message = string.Format(C14, Math.Abs(Auditory.ExpectedBlanksCount - wr)) + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty)
                    };
                    break;
                case NotificationCode.NewCommentsBadImeges when GetStatCount(ScanStats.CountNewComments) is var nc and > 0:
                    yield return new NotificationItem { Code = c, State = state, Message = string.Format(C15, nc) + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty) };
                    break;
                case NotificationCode.KimCountAndAuditoryCheck:
                {
                    // Skipped unless ParticipantCount is positive; otherwise it fires when
                    // participants differ from absences plus scanned works, so 20 participants, 2
                    // absent and 17 works fires.
                    if (GetStatCount(ScanStats.CountWorks) is var cntws && Auditory.ParticipantCount is > 0 && Auditory.ParticipantCount != Auditory.Absence + cntws)
                    {
                        yield return new NotificationItem
                        {
                            Code = c,
                            State = state,
                            Message = C16 + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty)
                        };
                    }

                    break;
                }
                case NotificationCode.PrintInStation:
                {
                    var cnt = GetStatCount(ScanStats.CountWorks);
                    // Fires only when PrintedWorkCount has a value that exceeds the scanned works,
                    // such as 12 printed against 10 scanned; an equal or smaller count yields
                    // nothing.
                    if (Auditory.PrintedWorkCount is { } pcw && pcw > cnt)
                    {
                        yield return new NotificationItem
                        {
                            Code = c,
                            State = state,
                            Message = C19 + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty)
                        };
                    }

                    break;
                }
                case NotificationCode.OtherComputerPrints when GetStatCount(ScanStats.CountFromOtherComputer) is var otc and > 0:
                    yield return new NotificationItem
                    {
                        Code = c,
                        State = state,
                        Message = string.Format(C20, otc) + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty)
                    };
                    break;
                case NotificationCode.Bo2Sequence when GetStatCount(ScanStats.CountBo2Sequence) is var seq and > 0:
                    yield return new NotificationItem
                    {
                        Code = c, State = state, Message = string.Format(C25, seq) + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty)
                    };
                    break;
                case NotificationCode.PpsAltForms when GetStatCount(ScanStats.StationStaffForms) is var stf and > 0:
                    yield return new NotificationItem
                    {
                        Code = c,
                        State = state,
                        Message = string.Format(C28, stf) + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty)
                    };
                    break;
                case NotificationCode.PpsInAuditoryForms when GetStatCount(ScanStats.AuditoryForms) is var af and > 0:
                    yield return new NotificationItem
                    {
                        Code = c,
                        State = state,
                        Message = string.Format(C29, af) + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty)
                    };
                    break;
                case NotificationCode.IncorrectGeometryImages when GetStatCount(ScanStats.CountIncorrectGeometry) is var gi and > 0:
                    yield return new NotificationItem
                    {
                        Code = c,
                        State = state,
                        Message = string.Format(C30, gi) + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty)
                    };
                    break;
                case NotificationCode.NotProcessedImages when GetStatCount(ScanStats.CountNotProcessedImages) is var npi and > 0:
                    yield return new NotificationItem
                    {
                        Code = c,
                        State = state,
                        Message = string.Format(C31, npi) + (state == NotificationState.ErrorStop ? " (Экспорт запрещен)" : string.Empty)
                    };
                    break;
            }
        }
    }

    /// <summary>
    /// Takes the ActualCount of the first stat item of the given type, or 0 when there is none. A
    /// missing statistic therefore reads as zero and can trigger checks that fire on zero, such as
    /// NoFullWorks.
    /// </summary>
    protected int GetStatCount(ScanStats statType)
    {
        return Auditory.StatItems.FirstOrDefault(i => i.StatType == statType)?.ActualCount ?? 0;
    }

    /// <summary>
    /// Texts containing {0} serve as string.Format templates, filled with a count or a form name,
    /// and subclasses may reword any of them.
    /// </summary>
    protected virtual string NoFullWorks => "Отсутствуют полные работы";
    protected virtual string C0 => "Найдены пустые изображения: {0}шт.";
    protected virtual string C1 => "Код 1. Обнаружены неполные работы: {0}шт.";
    protected virtual string C2 => "Код 2. Не найдена форма {0}.";
    protected virtual string C3 => "Код 3. Найдены неизвестные изображения: {0}шт.";
    protected virtual string C4 => "Код 4. Найдены дубли бланков: {0}шт.";
    protected virtual string C8 => "Код 8. Найдены бланки другого предмета: {0}шт.";
    protected virtual string C9 => "Код 9. Найдены бланки в штабе ППЭ: {0}шт";
    protected virtual string C10 => "Отсутствуют ДБО2";
    protected virtual string C11 => "Код 11. Найдены не все страницы многостраничных форм {0}";
    protected virtual string C12 => "Код 12. Отсутствуют обязательные формы ППЭ: {0}";
    protected virtual string C13 => "Код 13. Обнаружены некачественные изображения: {0}шт.";
    protected virtual string C14 => "Код 14. Количество отсканированных бланков не соответствует форме ППЭ-11: {0}шт.";
    protected virtual string C15 => "Код 15. Количество некачественных изображений, у которых не указан комментарий: {0}шт.";
    protected virtual string C16 => "Код 16. Несоответствие количества отсканированных работ и количества распределенных участников.";
    protected virtual string C19 => "Код 19. Не все успешно напечатанные комплекты были отсканированы.";
    protected virtual string C20 => "Код 20. Найдены бланки, напечатанные на другом компьютере: {0}шт.";
    protected virtual string C25 => "Код 25. Нарушен порядок следования БО2: {0}шт.";
    protected virtual string C28 => "Код 28. Найдены формы штаба ППЭ: {0}шт.";
    protected virtual string C29 => "Код 29. Найдены аудиторные формы в Штабе: {0}шт.";
    protected virtual string C30 => "Код 30. Найдены изображения с нарушением геометрии: {0}шт.";
    protected virtual string C31 => "Код 31. Найдены необработанные изображения: {0}шт.";
}
