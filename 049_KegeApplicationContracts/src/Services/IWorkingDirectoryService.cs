using Kege.Application.Contracts.Models;

namespace Kege.Application.Contracts.Services;

/// <summary>
/// Интерфейс для работы с рабочими каталогами
/// </summary>
public interface IWorkingDirectoryService
{
    /// <summary>
    /// Создать рабочий каталог
    /// </summary>
    Task<PathResponse> CreateWorkingDirectoryAsync();

    /// <summary>
    /// Получить рабочий каталог
    /// </summary>
    Task<PathResponse?> GetWorkingDirectoryAsync();

    /// <summary>
    /// Удалить рабочий каталог
    /// </summary>
    /// <param name="examModuleId">Собственный идентификатор экзамена</param>
    Task DeleteExamWorkingDirectoryAsync(int examModuleId);

    /// <summary>
    /// Есть ли рабочий каталог с кадровым обучением
    /// </summary>
    /// <param name="examModuleId">Идентификатор экзамена</param>
    Task<bool> IsExamWorkingDirectoryExistsAsync(int examModuleId);
}
