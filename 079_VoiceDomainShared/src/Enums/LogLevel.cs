using System.Xml.Serialization;

namespace Voice.Domain.Shared.Enums;

/// <summary>
/// Уровень важности события
/// </summary>
public enum LogLevel
{
    /// <summary>
    /// Информация
    /// </summary>
    [XmlEnum("INFO")]
    Info = 0,

    /// <summary>
    /// Предупреждение
    /// </summary>
    [XmlEnum("WARN")]

    Warn = 1,

    /// <summary>
    /// Ошибка
    /// </summary>
    [XmlEnum("ERROR")]
    Error = 2,
}
