using System.ComponentModel;

namespace ExamManagement.Application.Contracts.Enums;

public enum ExamState
{
    [Description("Подготовка")]
    Preparation = 1,

    [Description("Подготовка")]
    PreparationRepeat = 11,

    [Description("Подготовка завершена")]
    PreparationCompleted = 2,

    [Description("Проведение")]
    Examination = 3,

    [Description("Экзамен завершен")]
    Finished = 4
}
