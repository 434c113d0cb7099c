namespace Voice.Domain.Shared.Services;

/// <summary>
/// Доставание записи голоса из внутреннего контейнера
/// </summary>
public interface IAudioDecoder
{
    /// <summary>
    /// Доставак записи голоса из внутреннего контейнера
    /// </summary>
    /// <param name="data">Содержимое архива</param>
    /// <returns>Запись голоса</returns>
    byte[] Decode(byte[] data);
}
