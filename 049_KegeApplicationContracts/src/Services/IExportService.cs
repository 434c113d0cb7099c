using Kege.Application.Contracts.Models;

namespace Kege.Application.Contracts.Services;

/// <summary>
/// Интерфейс для сервиса экспорта выполненных работ
/// </summary>
public interface IExportService
{
    /// <summary>
    /// Получить список выполненных работ
    /// </summary>
    /// <param name="examModuleId">Собственный идентификатор экзамена</param>
    /// <returns>Список выполненных работ</returns>
    Task<List<KegeExamExportItem>> GetListAsync(int examModuleId);

    /// <summary>
    /// Сохранить результаты выполнения в файл
    /// </summary>
    /// <param name="examModuleId">Собственный идентификатор экзамена</param>
    /// <param name="drivePath">Путь к файлу перехода</param>
    Task SaveToEncryptFile(int examModuleId, string drivePath);

    /// <summary>
    /// Использовались ли результаты выполнения
    /// </summary>
    /// <param name="examModuleId">Собственный идентификатор экзамена</param>
    /// <returns>Признак использования результатов</returns>
    Task<bool> IsUsedAsync(int examModuleId);
}
