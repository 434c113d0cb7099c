/*
 * Handles application-level chores: it writes a start-up record to the log (app version, UMI
 * service version, computer info and station details) and passes database backup requests on to
 * IDbBackup.
 */
using ExamManagement.Application.Contracts.Services;
using Kim.Common.Infrastructure.Entities;
using Microsoft.Extensions.Logging;
using Shared.Application.Contracts.Services;
using Shared.Domain.Extensions;
using Shared.Ef.Services;

namespace ExamManagement.Application.Services;

internal class AppService : IAppService
{
    private readonly IComputerInfoService _computerInfoService;
    private readonly ISettingsService _settingsService;
    private readonly IDbBackup _dbBackup;
    private readonly ILogger<AppService> _logger;
    private readonly ISoftwareVersionService _softwareVersionService;

    public AppService(
        IComputerInfoService computerInfoService,
        ISettingsService settingsService,
        IDbBackup dbBackup,
        ISoftwareVersionService softwareVersionService,
        ILogger<AppService> logger
    )
    {
        _computerInfoService = computerInfoService;
        _settingsService = settingsService;
        _dbBackup = dbBackup;
        _softwareVersionService = softwareVersionService;
        _logger = logger;
    }

    /// <summary>
    /// Logging is best effort: a failure in any lookup is logged as an error and swallowed, so
    /// start-up is never interrupted by it.
    /// </summary>
    public async Task LogAppStarted()
    {
        try
        {
            var computerInfo = await _computerInfoService.GetComputerInfoAsync();
            var umiVersion = await _computerInfoService.GetUmiVersionAsync();
            // The station is null until its details are configured, and in that case the station
            // line is not logged.
            var station = await _settingsService.GetStationAsync();
            _logger.LogInformation("App started. Version: " + _softwareVersionService.Get().Version);
            _logger.LogInformation("UMI service version: " + umiVersion + ".");
            _logger.LogInformation(computerInfo.ToJson());
            if (station != null)
            {
                // Fixed-width formats pad with zeros: RegionCode 5, StationCode 12 and
                // ComputerNumber 3 print as 05, 0012 and 003.
                _logger.LogInformation(
                    $"Регион: {station.RegionCode:00}, код ППЭ: {station.StationCode:0000}, № компьютера: {station.ComputerNumber:000}");
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Ошибка логирования запуска приложения.");
        }
    }

    /// <summary>
    /// The region and station codes are passed through unchanged, so the caller must supply them,
    /// for example from the configured station.
    /// </summary>
    public async Task BackupDatabaseAsync(int regionCode, int stationCode)
    {
        await _dbBackup.BackupAsync(regionCode, stationCode);
    }
}
