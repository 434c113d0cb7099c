/*
 * Reads and saves Settings, reads the Station, and takes a path for SaveStationInfo.
 */
using ExamManagement.Application.Contracts.Models;

namespace ExamManagement.Application.Contracts.Services;

public interface ISettingsService
{
    Task<Settings> GetSettingsAsync();

    Task<Settings> SaveSettingsAsync(Settings station);

    Task<Station> GetStationAsync();

    Task SaveStationInfo(string path);
}
