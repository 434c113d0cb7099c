using System;
using System.ComponentModel;

namespace Scheduler.Core.Enums
{
    [Serializable]
    public enum ExamType
    {
        /// <summary>
        /// Explicit values match the two-digit prefix in each Description, so keep both in step.
        /// </summary>
        [Description("03 - Сочинение")] Sochinenie = 3,
        [Description("04 - ЕГЭ")] Ege = 4,
        [Description("05 - ГВЭ-11")] Gve11 = 5,
        [Description("06 - ОГЭ")] Oge = 6,
        [Description("07 - ГВЭ-9")] Gve9 = 7,
        [Description("08 - Национальные экзамены")] National = 8,
        [Description("09 - Собеседование")] Interview = 9
    }
}
