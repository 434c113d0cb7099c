/*
 * Blocking counterpart of the asynchronous manager, returning each of the four entity lists
 * directly.
 */
using Scheduler.Core.Entities;
using System.Collections.Generic;

namespace Scheduler.Core
{
    public interface IScheduleManager
    {
        List<Exam> GetExams();
        List<Region> GetRegions();
        List<Wave> GetWaves();
        List<Subject> GetSubjects();
    }
}
