using Kege.Application.Contracts.Models.Export;
using File = Shared.Application.Contracts.Models.File;

namespace Kege.Application.Contracts.Services;

/// <summary>
/// Сервис для работы с пакетами файлов (выгрузки)
/// </summary>
public interface IPackageService
{
    /// <summary>
    /// Получить список файлов выгрузок
    /// </summary>
    /// <param name="examModuleId">Идентификатор экзамена</param>
    /// <param name="drivePath">Путь к съемному диску ППЭ</param>
    Task<List<KegeExportItem>> GetOldExportFiles(int examModuleId, string drivePath);

    /// <summary>
    /// Удалить файлы выгрузок
    /// </summary>
    /// <param name="items">Файлы выгрузок</param>
    void DeleteOldExportFiles(List<KegeExportItem> items);

    /// <summary>
    /// Проверить выгрузки
    /// </summary>
    /// <param name="examModuleId">Идентификатор экзамена</param>
    /// <param name="path">Путь к выгрузкам</param>
    Task<List<KegeCheckAnswersResult>?> CheckAsync(int examModuleId, string path);

    /// <summary>
    /// Упаковать выгрузку
    /// </summary>
    /// <param name="examModuleId">Идентификатор экзамена</param>
    /// <param name="packageParams">Параметры пакетов</param>
    /// <param name="targetPath">Путь к выгрузке</param>
    Task<File> PackAsync(int examModuleId, List<KegeExportPackageParams> packageParams, string targetPath);
}
