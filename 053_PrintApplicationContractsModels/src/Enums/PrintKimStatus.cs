/*
 * States of a KIM copy in a print queue, with explicit values 0 to 7 and a Russian display text in
 * each Description attribute; protocol 23 and the scan sync count a copy only when it is Printed.
 */
using System.ComponentModel;

namespace Print.Application.Contracts.Enums;

/// <summary>
/// The same members and values as Print.Domain.Shared.Enums.PrintKimStatus.
/// </summary>
public enum PrintKimStatus
{
    [Description("Отправлен на печать")] Active = 0,
    [Description("Успешно напечатан")] Printed = 1,
    [Description("Конфликт")] Conflict = 2,
    [Description("Критический конфликт")] ConflictCritial = 3,
    [Description("Печать прервана")] PrintInterruted = 4,
    [Description("Ошибка разбора")] ParsingError = 5,
    [Description("Перерыв после печати")] BreakAfterPrinting = 6,
    [Description("Завершено с ошибкой")] CompletedWithError = 7
}
