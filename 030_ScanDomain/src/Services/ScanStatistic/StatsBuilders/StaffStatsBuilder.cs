/*
 * Gives fixed statistic lists for staff forms. Each method returns the same list whatever its
 * arguments. The staff view has no work statistics, so that list is empty. A new list is built on
 * each call, so callers may change it.
 */
using ExamManagement.Domain.Shared.Enums;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Enums;
using Scheduler.Core.Entities;

namespace Scan.Domain.Services.ScanStatistic.StatsBuilders;

internal class StaffStatsBuilder : StatsBuilderBase, IStaffStatsBuilder
{
    #region Overrides of StatsBuilderBase

    public override List<ScanStats> GetBlankStats(ModuleType moduleType, BlankBarcodeType allowedBlankTypes,
        Subject subject)
    {
        return
        [
            ScanStats.AuditoriumTotal, ScanStats.StaffForms, ScanStats.StaffMissingStaffRoles,
            ScanStats.StaffCompletedExamLogs
        ];
    }

    public override List<ScanStats> GetWorkStats(ModuleType moduleType, Subject subject)
    {
        return [];
    }

    public override List<ScanStats> GetWarningStats(ModuleType moduleType, Subject subject,
        BlankBarcodeType allowedBlankTypes)
    {
        // This list differs from the auditorium warnings. It has cleared-staff and its own
        // recognition error, and it has no vacancy, mark, duplicate or violation entries.
        return
        [
            ScanStats.StaffRecognitionError,
            ScanStats.ProblemsClearedStaff, ScanStats.ProblemsClearedAuditorium,
            ScanStats.ProblemsCorruptedParticipant,
            ScanStats.ProblemsClearedParticipant,
            ScanStats.ProblemsModerationAuditorium
        ];
    }

    #endregion
}
