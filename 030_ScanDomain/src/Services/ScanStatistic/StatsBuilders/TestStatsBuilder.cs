/*
 * Builds the statistics lists for test sessions. The blank list follows the auditorium pattern,
 * adding participants where the auditorium lists forms and logs. Exam monitoring changes both the
 * blank and warning lists.
 */
using ExamManagement.Domain.Shared.Enums;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Enums;
using Scheduler.Core.Entities;

namespace Scan.Domain.Services.ScanStatistic.StatsBuilders;

internal class TestStatsBuilder : StatsBuilderBase, ITestStatsBuilder
{
    #region Overrides of StatsBuilderBase

    public override List<ScanStats> GetBlankStats(ModuleType moduleType, BlankBarcodeType allowedBlankTypes,
        Subject subject)
    {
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

        // In exam monitoring, staff forms go after participants and before the backup page, which
        // always comes last.
        stat.Add(ScanStats.TestParticipants);

        if (moduleType == ModuleType.ExamMonitoring)
        {
            stat.Add(ScanStats.StaffForms);
        }

        stat.Add(ScanStats.AuditoriumBackupPage);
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
        // The list starts with vacancy and mark problems and includes test moderation instead of
        // auditorium moderation.
        List<ScanStats> stat = new List<ScanStats>
        {
            ScanStats.ProblemsVacant, ScanStats.ProblemsMarked,
            ScanStats.ProblemsModerationTest,
            ScanStats.ProblemsClearedAuditorium, ScanStats.ProblemsCorruptedAuditorium, ScanStats.ProblemsCorruptedStaff,
            ScanStats.ProblemsCorruptedParticipant, ScanStats.ProblemsClearedParticipant
        };
        // Exam monitoring puts the staff recognition error at the front. Every other module gets
        // Violations at the end instead. No module gets both.
        if (moduleType == ModuleType.ExamMonitoring)
        {
            stat.Insert(0, ScanStats.StaffRecognitionError);
        }

        if (moduleType != ModuleType.ExamMonitoring)
        {
            stat.Add(ScanStats.Violations);
        }

        return stat;
    }

    #endregion
}
