/*
 * Decides which scan statistics an OGE auditorium shows. Each method builds a fresh list of
 * ScanStats keys from the allowed blank-type flags, the subject's blank set and the module.
 * GetBlankStats picks the consumable counters, GetWorkStats the two counters for other material,
 * and GetWarningStats the defect and usage counters checked for warnings.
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
    /// СБОРЩИК СТАТИСТИКИ ПО АУДИТОРИИ ДЛЯ ЭКЗАМЕНА ОГЭ
    /// </summary>
    internal class AuditoriumStatsBuilder : StatsBuilderBase, IAuditoriumStatsBuilder
    {
        /// <summary>
        /// Получить коллекцию для подсчета расходных материалов
        /// </summary>
        public override List<ScanStats> GetBlankStats(ModuleType moduleType, BlankBarcodeType allowedBlankTypes, Subject subject)
        {
            // Distributed is always first; the other counters are appended after it in a fixed
            // order.
            var stats = new List<ScanStats> { ScanStats.Distributed };

            if (allowedBlankTypes.HasFlag(BlankBarcodeType.Regular1))
                stats.Add(ScanStats.BlankA1);

            if (allowedBlankTypes.HasFlag(BlankBarcodeType.Regular2))
                stats.Add(ScanStats.BlankA2);

            // HasFlag with a combined mask is true only when all three Additional bits are set.
            // For example, Regular1 | Additional1 | Additional2 | Additional3 passes, while
            // Additional1 alone adds none of the four A3 counters.
            if (allowedBlankTypes.HasFlag(BlankBarcodeType.Additional1 | BlankBarcodeType.Additional2 | BlankBarcodeType.Additional3))
            {
                stats.Add(ScanStats.BlankA3Order1);
                stats.Add(ScanStats.BlankA3Order2);
                stats.Add(ScanStats.BlankA3Order3);
                stats.Add(ScanStats.ExtraBlankA3);
            }
            stats.Add(ScanStats.UsageProtocol);
            // Every branch adds Scanned. The blank set only decides which usage counter comes
            // before it and, in the default case, adds the extra ExtraVedA1 counter.
            switch (subject.BlankSetType)
            {
                case BlankSetType.Voice:
                    stats.Add(ScanStats.UsageVed);
                    stats.Add(ScanStats.Scanned);
                    break;
                case BlankSetType.BarcodeVoice:
                    stats.Add(ScanStats.UsageVedRegistration);
                    stats.Add(ScanStats.Scanned);
                    break;
                case BlankSetType.BarcodeAdditional:
                    stats.Add(ScanStats.UsageVedA1);
                    stats.Add(ScanStats.Scanned);
                    break;
                default:
                    stats.Add(ScanStats.UsageVedA1);
                    stats.Add(ScanStats.Scanned);
                    stats.Add(ScanStats.ExtraVedA1);
                    break;
            }


            return stats;
        }

        /// <summary>
        /// Ignores its arguments and returns the same two counters on every call.
        /// </summary>
        public override List<ScanStats> GetWorkStats(ModuleType moduleType, Subject subject)
        {
            return new List<ScanStats>
            {
                ScanStats.OtherDistributed,
                ScanStats.OtherScanned,
            };
        }


        /// <summary>
        /// Получить коллекцию оставшихся расходных материалов бланков, после чего не визулизируется ни одного предупреждения
        /// </summary>
        public override List<ScanStats> GetWarningStats(ModuleType moduleType, Subject subject, BlankBarcodeType allowedBlankTypes)
        {
            var remainder = new List<ScanStats>
            {
                ScanStats.UsageSpoil,
                ScanStats.UsageCancelled,
                ScanStats.UsageBadPrint,
                ScanStats.UsageStamp,
                ScanStats.UsageWhitePatch,
                ScanStats.UsageDistorsion,
                ScanStats.UsageTorn,
                ScanStats.UsageFolded,
                ScanStats.UsageWrinkleTemplate,
                ScanStats.UsageBlur,
                ScanStats.UsageStain
            };

            // Uses the same all-three-bits test as above: without the full Additional mask, the
            // white-patch counter is removed from the list.
            if (!allowedBlankTypes.HasFlag(BlankBarcodeType.Additional1 | BlankBarcodeType.Additional2 | BlankBarcodeType.Additional3))
                remainder.RemoveAll(s => s == ScanStats.UsageWhitePatch);

            // UnknownForm is appended for every module except ImportGia9.
            if (moduleType != ModuleType.ImportGia9)
                remainder.Add(ScanStats.UnknownForm);

            return remainder;
        }
    }
}
