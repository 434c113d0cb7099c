namespace Voice.Domain.Shared.Services;

/// <summary>
/// Управление шифрацией и передачей контроллеров файлов
/// </summary>
/// <typeparam name="T">Тип контроллера</typeparam>
public interface IHeaderCryptoService<T> where T : class
{
    /// <summary>
    /// Шифрация контроллера
    /// </summary>
    /// <param name="header">Контроллер структуры</param>
    /// <param name="stream">Выходной поток элемента</param>
    Task EncryptAsync(T header, Stream stream);

    /// <summary>
    /// Расшифровка контроллера
    /// </summary>
    /// <param name="fileName">Файл, содержащий серилизованный контроллер</param>
    Task<T> DecryptAsync(string fileName);
}
