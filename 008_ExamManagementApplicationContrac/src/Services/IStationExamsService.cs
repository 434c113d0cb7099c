/*
 * Lists, creates and deletes StationExam records by Id.
 */
using ExamManagement.Application.Contracts.Models;

namespace ExamManagement.Application.Contracts.Services;

public interface IStationExamsService
{
    Task<List<StationExam>> GetStationExamsAsync();

    Task<StationExam> CreateStationExamAsync(StationExam stationExam);

    Task DeleteStationExamAsync(int stationExamId);
}
