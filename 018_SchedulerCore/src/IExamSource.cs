/*
 * Declares the blocking source that returns all exams as one list.
 */
using System.Collections.Generic;
using Scheduler.Core.Entities;

namespace Scheduler.Core
{
    public interface IExamSource
    {
        List<Exam> GetExams();
    }
}
