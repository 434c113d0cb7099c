/*
 * Builds the ordered lists of statistics shown for an auditorium. Blank statistics depend on which
 * blank types the exam allows. Warning statistics depend on the module type. The work statistics
 * list is fixed.
 */
using ExamManagement.Domain.Shared.Enums;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Enums;
using Scheduler.Core.Entities;

namespace Scan.Domain.Services.ScanStatistic.StatsBuilders;

internal class AuditoriumStatsBuilder : StatsBuilderBase, IAuditoriumStatsBuilder
{
    #region Overrides of StatsBuilderBase

    public override List<ScanStats> GetBlankStats(ModuleType moduleType, BlankBarcodeType allowedBlankTypes,
        Subject subject)
    {
        // The total always comes first. Strict and distribution tables follow, then the regional,
        // federal and control tables from the base class, then the fixed forms, backup page and
        // exam log entries. The order of the Add calls is the display order.
        List<ScanStats> stat =
        [
            ScanStats.AuditoriumTotal
        ];

        if (allowedBlankTypes.HasFlag(BlankBarcodeType.BlankStrict))
        {
            stat.Add(ScanStats.AuditoriumTableBlue);
        }

        if (allowedBlankTypes.HasFlag(BlankBarcodeType.BlankDistribution))
        {
            stat.Add(ScanStats.AuditoriumTableBlack);
        }

        AddTableStats(stat, allowedBlankTypes);

        stat.Add(ScanStats.AuditoriumForms);
        stat.Add(ScanStats.AuditoriumBackupPage);
        stat.Add(ScanStats.AuditoriumCompletedExamLogs);

        return stat;
    }

    public override List<ScanStats> GetWorkStats(ModuleType moduleType, Subject subject)
    {
        return
        [
            ScanStats.AuditoriumEcParticipants, ScanStats.AuditoriumEcParticipantsWior
        ];
    }

    public override List<ScanStats> GetWarningStats(ModuleType moduleType, Subject subject,
        BlankBarcodeType allowedBlankTypes)
    {
        List<ScanStats> stat = new List<ScanStats>
        {
            ScanStats.AuditoriumRecognitionError,
            ScanStats.ProblemsVacant,
            ScanStats.ProblemsMarked,
            ScanStats.ProblemsDuplicate,
            ScanStats.ProblemsWithoutParticipant,
            ScanStats.ProblemsClearedAuditorium,
            ScanStats.ProblemsCorruptedAuditorium,
            ScanStats.ProblemsCorruptedStaff,
            ScanStats.ProblemsCorruptedParticipant,
            ScanStats.ProblemsClearedParticipant,
            ScanStats.ProblemsModerationAuditorium,
        };

        // Violations are listed in every module except exam monitoring.
        if (moduleType != ModuleType.ExamMonitoring)
        {
            stat.Add(ScanStats.Violations);
        }


        return stat;
    }

    #endregion
}
