/*
 * Lists the scan statistics for OGE staff material as fixed lists that depend at most on the
 * subject's blank set; the module type and allowed blank flags are never read. GetBlankStats
 * returns five counters, GetWorkStats none, and GetWarningStats eight staff-specific defect
 * counters.
 */
using ExamManagement.Domain.Shared.Enums;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Services.ScanStatistic.StatsBuilders;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models;
using Scheduler.Core.Entities;
using Scheduler.Core.Enums;
using System.Collections.Generic;

namespace Scan.Domain.Oge.ScanStatistic
{
    /// <summary>
    /// Сборщик статистики по распределительному материалу ОГЭ
    /// </summary>
    internal class StaffStatsBuilder : StatsBuilderBase, IStaffStatsBuilder
    {
        /// <summary>
        /// Получить коллекцию для подсчета расходных материалов
        /// </summary>
        public override List<ScanStats> GetBlankStats(ModuleType moduleType, BlankBarcodeType allowedBlankTypes, Subject subject)
        {
            return new List<ScanStats>
            {
                ScanStats.Distributed,
                ScanStats.StaffNotifiedInformation,
                subject.BlankSetType == BlankSetType.Voice ? ScanStats.StaffNotifiedInformationVed :
                subject.BlankSetType == BlankSetType.BarcodeVoice ? ScanStats.StaffNotifiedInformationVedRegistration :
                ScanStats.StaffNotifiedInformationBlank,
                ScanStats.StaffUsageProtocol,
                ScanStats.OtherExtras,
            };
        }

        /// <summary>
        /// Returns a new empty list, so callers get no work counters for staff material.
        /// </summary>
        public override List<ScanStats> GetWorkStats(ModuleType moduleType, Subject subject)
        {
            return new List<ScanStats>(); ;
        }

        /// <summary>
        /// Получить коллекцию оставшихся расходных материалов бланков, после чего не визулизируется ни одного предупреждения
        /// </summary>
        public override List<ScanStats> GetWarningStats(ModuleType moduleType, Subject subject, BlankBarcodeType allowedBlankTypes)
        {
            // Unlike the auditorium builder, this list has no conditional entries and never
            // includes UnknownForm.
            return new List<ScanStats>
            {
                ScanStats.UsageSpoilStaff,
                ScanStats.UsageCancelledStaff,
                ScanStats.UsageUnionTemplate,
                ScanStats.UsageStrongLightTemplate,
                ScanStats.UsageDistorsion,
                ScanStats.UsageWrinkleTemplate,
                ScanStats.UsageBlur,
                ScanStats.UsageStain
            };
        }
    }
}
