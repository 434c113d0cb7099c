using Scan.Application.Contracts.Models;

namespace Scan.Application.Contracts.Services;

public interface IScannerOptionsService
{
    /// <summary>
    /// Загрузка настроек сканера по умолчанию
    /// </summary>
    Task<ScannerOptions> GetDefaultScannerOptionsAsync(string vendor, string model);
    /// <summary>
    /// Получить настройки сканера
    /// </summary>
    /// <param name="deviceName">Имя сканера</param>
    Task<ScannerOptions> GetScannerOptionListAsync(string deviceName);
    /// <summary>
    /// Сохранение пользовательских настроек сканера
    /// </summary>
    Task SaveUserScannerOptionsAsync(ScannerOptionsInput input);

    /// <summary>
    /// Загрузка пользовательских настроек сканера
    /// </summary>
    Task<ScannerOptions> GetUserScannerOptionsAsync(string vendor, string model);

    /// <summary>
    /// Загрузка настроек сканера
    /// </summary>
    Task<ScannerOptions> GetScannerOptionsAsync(string vendor, string model);

    /// <summary>
    /// Удаление пользовательских настроек сканера
    /// </summary>
    void RemoveUserScannerOptions(string vendor, string model);
}
