namespace Voice.Domain.Shared.Services;

using Models;

/// <summary>
/// Получения звуков итогового теста
/// </summary>
public interface ITestVoiceSource
{
    /// <summary>
    /// Получения звуков теста
    /// </summary>
    /// <returns>Файл с голосом</returns>
    Task<File> GetAsync();
}
