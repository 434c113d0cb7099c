/*
 * Manages auditorium records for exam modules, including a check for a duplicate auditorium code
 * within a station.
 */
using ExamManagement.Application.Contracts.Models;

namespace ExamManagement.Application.Contracts.Services;

public interface IAuditoriumService
{
    /// <summary>
    /// createIfNotExists defaults to false, so callers must opt in to creation.
    /// </summary>
    Task<Auditorium> GetSingleAuditoriumAsync(int examModuleId, bool createIfNotExists = false);

    Task<Auditorium> GetAuditoriumAsync(int id);

    Task<bool> HasDuplicateAsync(int stationId, int auditoriumCode);

    Task<Auditorium> AddAuditoriumAsync(Auditorium auditory);

    Task UpdateSingleAuditoriumAsync(Auditorium auditory);

    Task DeleteAuditoriumAsync(int id);
}
