/*
 * Lists the scan statistics for the staff auditorium. Blank stats depend only on the subject's
 * blank set type, there are no work stats, and the warnings are a fixed staff set. Each call
 * returns a new list.
 */
using System.Collections.Generic;
using ExamManagement.Domain.Shared.Enums;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Services.ScanStatistic.StatsBuilders;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Enums;
using Scheduler.Core.Entities;

namespace Scan.Domain.Ege.Services.ScanStatistic;

internal class StaffStatsBuilder : StatsBuilderBase, IStaffStatsBuilder
{
    public override List<ScanStats> GetBlankStats(ModuleType moduleType,
        BlankBarcodeType allowedBlankTypes, 
        Subject subject)
    {
        // The third entry names the set's own kind of blank: ReceivedBonus for Poly,
        // ReceivedAdditionalRecognized for Brief, and ReceivedBasic for all others.
        var baseStats = new List<ScanStats>
        {
            ScanStats.ReceivedRecognized,
            ScanStats.ReceivedStaffRecognized,
            subject.BlankSetType == Scheduler.Core.Enums.BlankSetType.Poly
                ? ScanStats.ReceivedBonus
                : subject.BlankSetType == Scheduler.Core.Enums.BlankSetType.Brief
                    ? ScanStats.ReceivedAdditionalRecognized
                    : ScanStats.ReceivedBasic,
            ScanStats.ReceivedStaffWithDefects,
            ScanStats.ReceivedStaffWithIncorrectDatamatrix,
        };

        if (subject.BlankSetType == Scheduler.Core.Enums.BlankSetType.Poly)
        {
            // For Poly, NotReceived goes in at index 2, ahead of ReceivedBonus, giving six entries
            // instead of five.
            baseStats.Insert(2, ScanStats.NotReceived);
        }

        return baseStats;
    }

    public override List<ScanStats> GetWorkStats(ModuleType moduleType, Subject subject)
    {
       return [];
    }

    public override List<ScanStats> GetWarningStats(ModuleType moduleType, Subject subject,
        BlankBarcodeType allowedBlankTypes)
    {
        return
        [
            ScanStats.WarningOfStaffMisprint,
            ScanStats.WarningOfStaffUnformed,
            ScanStats.WarningOfStaffUnrecognizedForms,
            ScanStats.WarningOfStaffUnfilledBlanks,
            ScanStats.WarningUnfilledBlanks,
            ScanStats.WarningFilledBlanksThreeBlanks,
            ScanStats.WarningEmptyBlanks,
            ScanStats.WarningFilledIncorrectFormsCode
        ];
    }
}
