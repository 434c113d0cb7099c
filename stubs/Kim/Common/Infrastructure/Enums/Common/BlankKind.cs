// Replaces part of the outside Kim library: the kinds of DBO2 blanks.
using System.ComponentModel;

namespace Kim.Common.Infrastructure.Enums.Common;

public enum BlankKind
{
    [Description("Обычный")] Default = 0,
    [Description("Китайский язык")] China = 1,
    [Description("Вопросы")] Question = 2,
    [Description("Ответы")] Answer = 3,
    [Description("Перенос (китайский язык)")] PostponingChin = 4,
    [Description("Тестовый (китайский язык)")] Test_China = 5,
    [Description("Тестовый")] Test_International = 6
}
