/*
 * Logs application startup and backs up the database for a region and station.
 */
namespace ExamManagement.Application.Contracts.Services;

public interface IAppService
{
    Task LogAppStarted();

    Task BackupDatabaseAsync(int regionCode, int stationCode);
}
