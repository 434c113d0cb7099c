/*
 * Contract yielding checklist item types for a module type and Scheduler.Core SubjectType.
 */
using System.Collections.Generic;
using ExamManagement.Domain.Shared.Enums;
using Scheduler.Core.Enums;

namespace ExamManagement.Domain.Shared.Services
{
    public interface IChecklistBuilder
    {
        IEnumerable<ChecklistItemType> Build(ModuleType moduleType, SubjectType subjectType);
    }
}
