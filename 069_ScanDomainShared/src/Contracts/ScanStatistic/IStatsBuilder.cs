/*
 * Returns ScanStats lists per module type and subject, split into blank, work and warning groups.
 */
using ExamManagement.Domain.Shared.Enums;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models.ScanStatistic;
using Scheduler.Core.Entities;

namespace Scan.Domain.Shared.Contracts.ScanStatistic;

public interface IStatsBuilder
{
    List<ScanStats> GetBlankStats(ModuleType moduleType, BlankBarcodeType allowedBlankTypes, Subject subject);
    List<ScanStats> GetWorkStats(ModuleType moduleType, Subject subject);
    /// <summary>
    /// Here the allowed blank types come last, but in GetBlankStats they come second.
    /// </summary>
    List<ScanStats> GetWarningStats(ModuleType moduleType, Subject subject, BlankBarcodeType allowedBlankTypes);
}
