namespace Voice.Domain.Shared.Services;

using Models;

/// <summary>
/// Получения звуков экзамена
/// </summary>
public interface IBackgroundMelodySource
{
    /// <summary>
    /// Получения фоновой мелодии по имени файла
    /// </summary>
    /// <param name="fileName">Имя файла фоновой мелодии</param>
    /// <returns>Файл фоновой мелодии</returns>
    Task<File> GetBackgroundMelodyAsync(string fileName);

    /// <summary>
    /// Получения имен фоновых мелодий
    /// </summary>
    /// <returns>Список наименований фоновых файлов</returns>
    List<string> GetFileNamesAsync();
}
