/*
 * Supplies fixed statistic lists for staff scans: the total plus the two staff form counts, no
 * work counts, and six warnings. Each method returns a new list built from constants, so the
 * entries are the same whatever module, subject or blank flags are passed.
 */
using ExamManagement.Domain.Shared.Enums;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Services.ScanStatistic.StatsBuilders;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Enums;
using Scheduler.Core.Entities;
using System.Collections.Generic;

namespace Scan.Domain.Egkr.Dramerix.Services.ScanStatistic
{
    internal class StaffStatsBuilder : StatsBuilderBase, IStaffStatsBuilder
    {
        public override List<ScanStats> GetBlankStats(ModuleType moduleType, BlankBarcodeType allowedBlankTypes, Subject subject)
        {
            return new List<ScanStats>()
            {
                ScanStats.Total,
                ScanStats.Forma15Staff,
                ScanStats.Forma151Staff
            };
        }

        public override List<ScanStats> GetWorkStats(ModuleType moduleType, Subject subject)
        {
            // Returns an empty list rather than null, so callers can enumerate it without a check.
            return new List<ScanStats>();
        }

        public override List<ScanStats> GetWarningStats(ModuleType moduleType, Subject subject, BlankBarcodeType allowedBlankTypes)
        {
            return new List<ScanStats>()
            {
                ScanStats.StaffWrongGrasp,
                ScanStats.StaffNotIdentified,
                ScanStats.StationNotEqual,
                ScanStats.PPEColourForm1,
                ScanStats.BlankDublicateBarcodes,
                ScanStats.BlankOriginalMissed
            };
        }
    }
}
