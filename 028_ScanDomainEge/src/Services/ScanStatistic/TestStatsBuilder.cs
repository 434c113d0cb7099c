/*
 * Lists the scan statistics for the test auditorium. Blank stats follow the same allowed-type
 * rules as the auditorium builder but ignore the blank set type, adding one subject-type stat only
 * in the Sgia module. Work stats are a fixed pair and warnings a fixed list, and each call returns
 * a new list.
 */
using System.Collections.Generic;
using ExamManagement.Domain.Shared.Enums;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Services.ScanStatistic.StatsBuilders;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Enums;
using Scheduler.Core.Entities;
using Scheduler.Core.Enums;

namespace Scan.Domain.Ege.Services.ScanStatistic;

internal class TestStatsBuilder : StatsBuilderBase, ITestStatsBuilder
{
    public override List<ScanStats> GetBlankStats(ModuleType moduleType,
        BlankBarcodeType allowedBlankTypes,
        Subject subject)
    {
        var baseStats = new List<ScanStats>
        {
            ScanStats.ReceivedRecognized
        };

        if (allowedBlankTypes.HasFlag(BlankBarcodeType.FormNumber) == true)
        {
            baseStats.Add(ScanStats.ReceivedUnrecognizedFormCode);
        }

        if (allowedBlankTypes.HasFlag(BlankBarcodeType.BlankNumber) == true)
        {
            baseStats.Add(ScanStats.ReceivedUnrecognizedBlankCode);
        }
        // True only when all three Datamatrix bits are set.
        if (allowedBlankTypes.HasFlag(BlankBarcodeType.Datamatrix_1 | BlankBarcodeType.Datamatrix_2 |
                                      BlankBarcodeType.Datamatrix_3))
        {
            baseStats.Add(ScanStats.ReceivedWithDefects);
            baseStats.Add(ScanStats.ReceivedWithDefectsFormCode);
            baseStats.Add(ScanStats.ReceivedWithDefectsBlankCode);
            baseStats.Add(ScanStats.ReceivedWithDefectsVariantNumber);
        }

        // Sgia adds one stat chosen by subject type. Example: Sgia with a Profile subject, and
        // allowed types FormNumber, BlankNumber and all three Datamatrix bits, gives eight stats.
        // The last of them is ReceivedAdditionalRecognized.
        if (moduleType == ModuleType.Sgia)
        {
            var istat = subject.SubjectType switch
            {
                SubjectType.Profile => ScanStats.ReceivedAdditionalRecognized,
                SubjectType.Specialized => ScanStats.ReceivedBonus,
                _ => ScanStats.ReceivedBasic
            };

            baseStats.Add(istat);
        }

        return baseStats;
    }

    public override List<ScanStats> GetWorkStats(ModuleType moduleType, Subject subject)
    {
        return
        [
            ScanStats.InProgress,
            ScanStats.UnprocessedBlank
        ];
    }

    public override List<ScanStats> GetWarningStats(ModuleType moduleType, Subject subject,
        BlankBarcodeType allowedBlankTypes)
    {
        var baseStats = new List<ScanStats>
        {
            ScanStats.WarningOfIdentification,
            ScanStats.WarningOfMisprint,
            ScanStats.WarningOfUnrecognizedForms,
            ScanStats.WarningUnfilledBlanks,
            ScanStats.WarningUnfilledBlanksOneBlank,
            ScanStats.WarningUnfilledBlanksTwoBlanks,
            ScanStats.WarningFilledBlanksThreeBlanks,
            ScanStats.WarningEmptyBlanks
        };

        // Modules other than Sgia add the incorrect-variant warning at the end. Unlike the
        // auditorium list, there is no missing-blank warning here to remove.
        if (moduleType != ModuleType.Sgia)
            baseStats.Add(ScanStats.ExistsReceivedWithIncorrectVariantNumber);

        return baseStats;
    }
}
