/*
 * Reads the exam schedule reference lists: regions, waves, subjects and exam dates.
 */
using ExamManagement.Application.Contracts.Models.ExamSchedule;

namespace ExamManagement.Application.Contracts.Services;

public interface IExamScheduleService
{
    Task<List<Region>> GetRegionsAsync();

    Task<List<Wave>> GetWavesAsync();

    Task<List<Subject>> GetSubjectsAsync();

    Task<List<Exam>> GetExamSchedulesAsync();
}
