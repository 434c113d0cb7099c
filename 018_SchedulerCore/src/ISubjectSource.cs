/*
 * Declares the blocking source that returns all subjects as one list.
 */
using Scheduler.Core.Entities;
using System.Collections.Generic;

namespace Scheduler.Core
{
    public interface ISubjectSource
    {
        List<Subject> GetSubjects();
    }
}
