/*
 * Lists the reasons a key upload can fail, each carrying a Russian message through
 * DescriptionAttribute.
 */
using System.ComponentModel;

namespace PrintDbo.Application.Contracts.Enums;

public enum Dbo2KeyLoadStatus
{
    /// <summary>
    /// Enum values run 0 to 3, while the messages cite codes 101, 104, 105 and 106, so a value and
    /// its code are not the same number.
    /// </summary>
    [Description(
        "Код ошибки 101. Ошибка загрузки ключа для ДБО№2. Неправильный формат ключа")]
    FormatError = 0,

    [Description(
        "Код ошибки 104. Ключ для ДБО№2 предназначен для другого региона. Загрузите ключ для своего региона или исправьте регион")]
    RegionError = 1,

    [Description(
        "Код ошибки 105. Ключ для ДБО№2 предназначен для другого ППЭ. Загрузите ключ своего ППЭ или исправьте код ППЭ")]
    StationError = 2,

    [Description(
        "Код ошибки 106. Регистрационные сведения о станции отсутствуют. Необходимо использовать зарегистрированную станцию или зарегистрировать текущую станцию")]
    RegistrationError = 3
}
