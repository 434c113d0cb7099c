namespace Kege.Application.Contracts.Services;

/// <summary>
/// Интерфейс для взаимодействия сервиса с GrpcService клиентом
/// </summary>
public interface IAudioInstructionService
{
    /// <summary>
    /// Получить аудио инструкцию
    /// </summary>
    Task<byte[]> GetInstructionAsync();
}
