namespace Voice.Domain.Shared.Services;

using Models;

/// <summary>
/// Получения фоновых мелодий
/// </summary>
public interface ISoundAccompanimentSource
{
    /// <summary>
    /// Получения файла мелодии по имени файла
    /// </summary>
    /// <param name="fileName">Имя файла мелодии</param>
    /// <returns>Файл мелодии</returns>
    Task<File> GetSoundAccompanimentAsync(string fileName);
}
