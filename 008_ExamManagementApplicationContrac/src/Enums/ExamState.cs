/*
 * Lists exam module states with explicit values that cover 1 through 13 without gaps. No member is
 * zero, so default(ExamState) is unnamed.
 */
using System.ComponentModel;

namespace ExamManagement.Application.Contracts.Enums;

public enum ExamState
{
    [Description("Подготовка")]
    Preparation = 1,

    /// <summary>
    /// PreparationRepeat = 11 is declared out of numeric order and shares its Description with
    /// Preparation, so the label cannot tell the two apart.
    /// </summary>
    [Description("Подготовка")]
    PreparationRepeat = 11,

    [Description("Подготовка завершена")]
    PreparationCompleted = 2,

    [Description("Проведение")]
    Examination = 3,

    [Description("Экзамен завершен")]
    Finished = 4,

    [Description("Не начат")] NotStarted = 5,
    [Description("Создан")] Created = 6,
    [Description("Печать")] Print_Run = 7,
    [Description("Выдан")] Given = 8,
    [Description("Проводится")] InProcess = 9,
    [Description("Завершен успешно")] Success = 10,
    [Description("Завершен с ошибкой")] Failed = 12,
    [Description("Сбой")] Remote_Failure = 13
}
