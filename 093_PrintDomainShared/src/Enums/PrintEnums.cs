using System.ComponentModel;

namespace Print.Domain.Shared.Enums;

/// <summary>
/// The state of one printed KIM copy. Active: sent to the printer, awaiting confirmation.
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

// The print option values are the ones libCups_API's printFromMemory takes.
public enum ColorType
{
    Auto = 0,
    Monochrome = 1,
    Color = 2
}

public enum QualityType
{
    Draft = 3,
    Normal = 4,
    High = 5
}

public enum SidesType
{
    OneSided = 0,
    TwoSidedLongEdge = 1,
    TwoSidedShortEdge = 2
}

public enum OrientationType
{
    Auto = 0,
    Portrait = 3
}
