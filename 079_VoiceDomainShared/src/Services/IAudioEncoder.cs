namespace Voice.Domain.Shared.Services;

/// <summary>
/// Упаковка записи голоса во внутренний контейнер
/// </summary>
public interface IAudioEncoder
{
    /// <summary>
    /// Упаковка записи голоса во внутренний контейнер
    /// </summary>
    /// <param name="data">запись голоса</param>
    /// <returns>Архив</returns>
    byte[] Encode(byte[] data);

    /// <summary>
    /// Дешифрование wav
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    byte[] Decrypt(byte[] data);

    /// <summary>
    /// Конвертация webm в ogg
    /// </summary>
    /// <param name="inputData"></param>
    /// <returns></returns>
    byte[] ConvertWebmToOgg(byte[] inputData);
}
