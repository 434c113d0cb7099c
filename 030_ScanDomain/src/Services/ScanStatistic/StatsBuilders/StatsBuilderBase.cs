/*
 * Base for the auditorium, staff and test statistic builders. Each builder picks the statistics
 * for its screen from the module type, the subject and the allowed blank types. The shared helper
 * appends table statistics to a list the caller owns.
 */
using ExamManagement.Domain.Shared.Enums;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Enums;
using Scheduler.Core.Entities;

namespace Scan.Domain.Services.ScanStatistic.StatsBuilders;

public abstract class StatsBuilderBase : IStatsBuilder
{
    #region Implementation of IStatsBuilder

    public abstract List<ScanStats> GetBlankStats(ModuleType moduleType, BlankBarcodeType allowedBlankTypes,
        Subject subject);

    public abstract List<ScanStats> GetWorkStats(ModuleType moduleType, Subject subject);

    public abstract List<ScanStats> GetWarningStats(ModuleType moduleType, Subject subject,
        BlankBarcodeType allowedBlankTypes);

    #endregion

    /// <summary>
    /// Adds the table stat of each regional, federal and control blank type the exam allows, then
    /// the Dramerix table when any of them is allowed.
    /// </summary>
    protected static void AddTableStats(List<ScanStats> stat, BlankBarcodeType allowedBlankTypes)
    {
        if (allowedBlankTypes.HasFlag(BlankBarcodeType.Regional))
        {
            stat.Add(ScanStats.AuditoriumTableRegional);
        }

        if (allowedBlankTypes.HasFlag(BlankBarcodeType.Federal))
        {
            stat.Add(ScanStats.AuditoriumTableFederal);
        }

        if (allowedBlankTypes.HasFlag(BlankBarcodeType.Control))
        {
            stat.Add(ScanStats.AuditoriumTableControl);
        }

        // This mask test makes Dramerix appear once, after whichever tables were added. For
        // example, Regional and Control give Regional, Control, Dramerix. Strict or distribution
        // blanks alone add nothing here.
        if ((allowedBlankTypes & (BlankBarcodeType.Regional | BlankBarcodeType.Federal |
                                  BlankBarcodeType.Control)) != 0)
        {
            stat.Add(ScanStats.AuditoriumTableDramerix);
        }
    }
}
