/*
 * Groups asynchronous access to the four entity lists (exams, regions, waves and subjects) behind
 * one contract.
 */
using Scheduler.Core.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Scheduler.Core.Async
{
    public interface IScheduleManager
    {
        Task<List<Exam>> GetExamsAsync();
        Task<List<Region>> GetRegionsAsync();
        Task<List<Wave>> GetWavesAsync();
        Task<List<Subject>> GetSubjectsAsync();
    }
}
