/*
 * Declares the asynchronous source that returns all subjects as one list.
 */
using Scheduler.Core.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Scheduler.Core.Async
{
    public interface ISubjectSource
    {
        Task<List<Subject>> GetSubjectsAsync();
    }
}
