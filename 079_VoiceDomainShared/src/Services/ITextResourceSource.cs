namespace Voice.Domain.Shared.Services;

/// <summary>
/// Ресурс для получения текстовых сообщений
/// </summary>
public interface ITextResourceSource
{
    /// <summary>
    /// Получить текст по параметрам
    /// </summary>
    /// <param name="lang">Код ресурса</param>
    /// <param name="isOvz">Признак типа участника дпогнительного периода</param>
    /// <returns></returns>
    Task<string> GetResourceAsync(string lang, bool isOvz);
}
