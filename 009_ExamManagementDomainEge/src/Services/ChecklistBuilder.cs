/*
 * Builds the checklist items for a subject type. Six common items always come first, then items
 * chosen by subject type. The module type does not affect the result.
 */
using System.Collections.Generic;
using ExamManagement.Domain.Shared.Enums;
using ExamManagement.Domain.Shared.Models;
using ExamManagement.Domain.Shared.Services;
using Scheduler.Core.Enums;

namespace ExamManagement.Domain.Ege.Services
{
    public class ChecklistBuilder : IChecklistBuilder
    {
        public IEnumerable<ChecklistItemType> Build(ModuleType moduleType, SubjectType subjectType)
        {
            // This list of six common items is shared by every subject type and keeps its order.
            // Type-specific items are appended after it.
            var items = new List<ChecklistItemType>
            {
                ChecklistItemType.INTERNET_PACKAGE_VALID,
                ChecklistItemType.CHECK_INTERNET_PACKAGE_PASSWORD,
                ChecklistItemType.AuditoriumCode,
                ChecklistItemType.ПодключениеТокенаПоЗаявкеНаВыдачуТокена,
                ChecklistItemType.PrepareCpForTesting,
                ChecklistItemType.ActSystemStatus
            };
            switch (subjectType)
            {
                case SubjectType.Voice:
                    items.Add(ChecklistItemType.Passport);
                    break;
                // Listening and Audio fall through to the same branch, so both get AudioDevice and
                // end with seven items.
                case SubjectType.Listening:
                case SubjectType.Audio:
                    items.Add(ChecklistItemType.AudioDevice);
                    break;
                case SubjectType.KEGE:
                    items.Add(ChecklistItemType.AddArmWorkStationInLocalGroup);
                    break;
                // Any type not matched above gets three print and scan items, giving nine in
                // total.
                default:
                    items.AddRange([ChecklistItemType.TestCopy, ChecklistItemType.PrintProtocol0101, ChecklistItemType.TestScan]);
                    break;
            }
            return items;
        }
    }
}
