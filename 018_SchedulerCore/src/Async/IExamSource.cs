/*
 * Declares the asynchronous source that returns all exams as one list.
 */
using Scheduler.Core.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Scheduler.Core.Async
{
    public interface IExamSource
    {
        Task<List<Exam>> GetExamsAsync();
    }
}
