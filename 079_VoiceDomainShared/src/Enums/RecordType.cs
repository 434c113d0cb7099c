namespace Voice.Domain.Shared.Enums;

/// <summary>
/// Тип записи
/// </summary>
public enum RecordType
{
    /// <summary>
    /// Запись регистрационного номера
    /// </summary>
    KimNumber = 1,

    /// <summary>
    /// Запись ответа на задание КИМа
    /// </summary>
    Answer,
}
