// Replaces part of the outside Kim library: the defects found on a scanned image.
using System.ComponentModel;

namespace Kim.Common.Infrastructure.Enums;

[Flags]
public enum BadFormatType
{
    None = 0,
    Ok = None,
    Undefined = None,
    [Description("Неверный размер")] BadSize = 1,
    Size = BadSize,
    [Description("Неверное разрешение")] BadResolution = 1 << 1,
    DpiOrResolutionInPixels = BadResolution,
    [Description("Бланк другого ППЭ")] WrongStation = 1 << 2,
    [Description("Белые поля")] WhiteEdges = 1 << 3,
    [Description("Не найдены поля шаблона")] NoTemplateFields = 1 << 4,
    [Description("Посторонняя информация")] ExtraInformation = 1 << 5,
    [Description("Размытое изображение")] Blur = 1 << 6,
    [Description("Тип бланка не соответствует")] BlankTypeMismatch = 1 << 7,
    [Description("Данные ППЭ не совпадают")] StationDataMismatch = 1 << 8,
    [Description("Другой ППЭ")] OtherStation = 1 << 9,
    [Description("Другой регион или ППЭ")] OtherRegionOrStation = 1 << 10,
    [Description("Другой предмет")] OtherItem = 1 << 11,
    [Description("Не распознан")] NotRecognized = 1 << 12,
    [Description("Не цветное изображение")] NotColored = 1 << 13,
    [Description("Нет кода")] NoCodeField = 1 << 14,
    [Description("Нет штрихкода")] NoBarcodeField = 1 << 15,
    [Description("Сумма меток по умолчанию")] DefaultMarkSum = 1 << 16,
    [Description("Данные компьютера не совпадают")] ComputerDataMismatch = 1 << 17,
    [Description("Неверный цвет")] ColorIncorrect = 1 << 18,
    [Description("Неверные голоса")] BadVoters = 1 << 19,
    [Description("Плохое сканирование")] BadScan = 1 << 20,
    [Description("Пыль")] BadQualityDust = 1 << 21,
    [Description("Цветность")] BadQualityChroma = 1 << 22,
    [Description("Неверный формат")] BadFormat = 1 << 23,
    [Description("Плохой штрихкод")] BadBarcode = 1 << 24,
    [Description("Приложенные файлы")] AttachedFilesJune = 1 << 25
}
