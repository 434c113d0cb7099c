/*
 * Lists exam kinds numbered 1 to 11. Each Description starts with the same number as two digits,
 * followed by the kind's display name.
 */
using System;
using System.ComponentModel;

namespace Scheduler.Core.Enums
{
    [Serializable]
    public enum ExamType
    {
        /// <summary>
        /// No member has value 0, so default(ExamType) matches no named kind.
        /// </summary>
        [Description("01 - Экзамен")] Exam = 1,
        [Description("02 - ДБО-2")] Dbo2 = 2,
        [Description("03 - Сочинение")] Sochinenie = 3,
        [Description("04 - ЕГЭ")] Ege = 4,
        [Description("05 - ГВЭ-11")] Gve11 = 5,
        [Description("06 - ОГЭ")] Oge = 6,
        [Description("07 - ГВЭ-9")] Gve9 = 7,
        [Description("08 - Национальные экзамены")] National = 8,
        [Description("09 - Собеседование")] Interview = 9,
        [Description("10 - ФОИВ")] FoiV = 10,
        [Description("11 - ГИА-11")] GIA11 = 11
    }
}
