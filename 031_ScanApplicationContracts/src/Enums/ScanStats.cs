/*
 * Lists the categories that scan statistics are grouped and filtered by, each with a Russian
 * display label held in a DescriptionAttribute that is read through reflection. StatItem.StatType
 * and ScanStatList.RequiredForms hold these values.
 */
using System.ComponentModel;

namespace Scan.Application.Contracts.Enums;

public enum ScanStats
{
    /// <summary>
    /// All takes the implicit value 0. None is declared as an alias of it, so the two names compare
    /// equal, and a switch cannot have a case for each.
    /// </summary>
    [Description("Все")] All,
    // no filter: every scan
    None = All,

    /// <summary>
    /// Registration follows None = All, so it gets 0 + 1 = 1, and each later member counts up from
    /// there. Inserting a member anywhere changes the numeric value of every member after it, which
    /// matters wherever these values are stored or sent as numbers.
    /// </summary>
    [Description("БР")] Registration,
    [Description("БО1")] Answer1,
    [Description("БО2")] Answer2,
    [Description("БО2Л1")] Answer2Sh1,
    [Description("БО2Л2")] Answer2Sh2,
    [Description("ДБО2")] Dop,
    [Description("Бланки")] Blanks,
    [Description("Ведомость")] Ved,

    [Description("Формы ППЭ")] Forms,
    [Description("Формы аудитории")] AuditoriumForms,
    [Description("Формы Штаба ППЭ")] StaffForms,

    [Description("Пустые")] Empty,

    [Description("Неизвестный тип")] Unknown,

    [Description("МАШ формы")] Mash,
    [Description("ППЭ-18 МАШ")] Mash18,
    [Description("ППЭ-12-04 МАШ")] Mash1204,
    [Description("ППЭ-13-02 МАШ")] Mash1302,
    [Description("ППЭ-13-03-У МАШ")] Mash13031,
    [Description("ППЭ-13-03-К МАШ")] Mash13033,
    [Description("Формы ППЭ (контроль)")] ShapePpe,
    [Description("ППЭ-05-02")] ShapePpe0502,
    [Description("ППЭ-05-02-У")] ShapePpe05021,
    [Description("ППЭ-05-02-К")] ShapePpe05023,
    [Description("ППЭ-05-03-У")] ShapePpe05031,
    [Description("ППЭ-12-03")] ShapePpe1203,
    [Description("ППЭ-12-02")] Mash1202,
    [Description("Формы ППЭ (прочее)")] ShapePpeOther,

    [Description("Дубли")] Duplicates,
    [Description("Полных работ")] FullWorks,
    [Description("Неполных работ")] NotFullWorks,
    [Description("Другой предмет")] OtherSubject,
    [Description("Другой компьютер")] OtherStation,
    [Description("Другой регион/ППЭ")] OtherRegionOrStation,
    [Description("Некомплект (ППЭ-18 МАШ)")] NotFullMash,
    [Description("Некомплект (ведомость)")] NotFullVed,

    [Description("Низкое качество")] BadFormat,
    [Description("Отсутствует комментарий")] BadFormatWithoutComment,
    [Description("Нарушена геометрия")] WrongGeometry,
    [Description("Не определен QR-код")] QrNotFound,
    [Description("Не определен штрих-код")] EanNotFound,
    [Description("Нарушен порядок БО2")] WrongSequence,
    [Description("Не обработано")] RecognitionError
}
