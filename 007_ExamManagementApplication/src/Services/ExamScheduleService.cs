/*
 * Exposes the schedule manager's region, wave, subject and exam lists to the application layer.
 * Each method awaits one list from IScheduleManager and converts it with AutoMapper into the
 * matching contract model list. The methods share only the two injected dependencies, so they can
 * be called in any order.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Models.ExamSchedule;
using ExamManagement.Application.Contracts.Services;
using Scheduler.Core.Async;
using Subject = ExamManagement.Application.Contracts.Models.ExamSchedule.Subject;

namespace ExamManagement.Application.Services;

internal class ExamScheduleService : IExamScheduleService
{
    private readonly IScheduleManager _scheduleManager;
    private readonly IMapper _mapper;

    public ExamScheduleService(IScheduleManager scheduleManager, IMapper mapper)
    {
        _scheduleManager = scheduleManager;
        _mapper = mapper;
    }
    
    public async Task<List<Region>> GetRegionsAsync()
    {
        var regions = await _scheduleManager.GetRegionsAsync();

        return _mapper.Map<List<Region>>(regions);
    }

    public async Task<List<Wave>> GetWavesAsync()
    {
        var waves = await _scheduleManager.GetWavesAsync();

        return _mapper.Map<List<Wave>>(waves);
    }

    public async Task<List<Subject>> GetSubjectsAsync()
    {
        var subjects = await _scheduleManager.GetSubjectsAsync();

        return _mapper.Map<List<Subject>>(subjects);
    }

    /// <summary>
    /// The contract Exam type is written out in full here because only Subject has an alias above.
    /// </summary>
    public async Task<List<Contracts.Models.ExamSchedule.Exam>> GetExamSchedulesAsync()
    {
        var exams = await _scheduleManager.GetExamsAsync();

        return _mapper.Map<List<Contracts.Models.ExamSchedule.Exam>>(exams);
    }
}
