/*
 * Builds the full scan statistics list for one module type, subject and scan auditorium.
 */
using ExamManagement.Domain.Shared.Enums;
using Scan.Domain.Shared.Models.ScanStatistic;
using Scheduler.Core.Entities;

namespace Scan.Domain.Shared.Contracts.ScanStatistic;

public interface IStatisticBuildService
{
    ScanStatList Build(ModuleType moduleType,
        Subject subject,
        ScanAuditorium scanAud);
}
