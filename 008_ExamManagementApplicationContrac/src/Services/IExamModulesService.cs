/*
 * Lists and edits exam modules: module type, Ovz, reserve flag, state, and the key activation and
 * scanning start times, plus bulk deletes. SetIsReserve, ChangeModuleTypeAsync and
 * SetKeyScanningStartDateAsync have nullable result types.
 */
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;

namespace ExamManagement.Application.Contracts.Services;

public interface IExamModulesService
{
    Task<List<ExamModuleGridItem>> GetExamModulesAsync(bool includeExpired);

    Task<ExamModuleGridItem?> ChangeModuleTypeAsync(int examModuleId);

    Task<ExamModule> GetExamModuleAsync(int examModuleId);

    Task<ExamModule> SetOvzAsync(int examModuleId, bool isOvz);

    /// <summary>
    /// An ExamModuleCollection is read by internet package Id and written back as a whole by
    /// SaveAsync.
    /// </summary>
    Task<ExamModuleCollection> GetByInternetPackageAsync(int internetPackageId);

    Task SaveAsync(ExamModuleCollection modules);

    Task<ExamModule?> SetIsReserve(int examModuleId, bool isReserve);

    Task<ExamModule> ChangeExamModuleStateAsync(int examModuleId, ExamState state);

    Task<ExamModule> SetKeyActivatedDateAsync(int examModuleId);

    /// <summary>
    /// Удалить экзамен(конец экзамена).
    /// </summary>
    Task DeleteAllModulesAsync();

    /// <summary>
    /// Удалить многодневные непроверенные.
    /// </summary>
    Task<List<string>> DeleteNotCheckModulesAsync(int examModuleId);

    /// <summary>
    /// Удалить экзамены на которых не была нажата кнопка "Начать"(начать экзамен).
    /// </summary>
    Task DeleteNotStartedAsync();

    /// <summary>
    /// Has a nullable result, unlike SetKeyActivatedDateAsync, whose result type is non-nullable.
    /// </summary>
    Task<ExamModule?> SetKeyScanningStartDateAsync(int examModuleId);
}
