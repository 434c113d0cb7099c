/*
 * Lists which scan statistics apply to an auditorium, in three groups: blank counts, work in
 * progress and warnings. Blank stats grow from ReceivedRecognized according to the allowed blank
 * type flags, then according to the subject's blank set type. Warning stats start from a fixed
 * list that is trimmed by the allowed types and extended by the module type. Each call builds a
 * new list, and the list order is the order in which stats are added.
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

internal class AuditoriumStatsBuilder : StatsBuilderBase, IAuditoriumStatsBuilder
{
    public override List<ScanStats> GetBlankStats(ModuleType moduleType,
        BlankBarcodeType allowedBlankTypes,
        Subject subject)
    {

        var baseStats = new List<ScanStats>
        {
            ScanStats.ReceivedRecognized
        };

        // Each unrecognized-code stat appears only when blanks carrying that code are allowed.
        if (allowedBlankTypes.HasFlag(BlankBarcodeType.FormNumber) == true)
        {
            baseStats.Add(ScanStats.ReceivedUnrecognizedFormCode);
        }

        if (allowedBlankTypes.HasFlag(BlankBarcodeType.BlankNumber) == true)
        {
            baseStats.Add(ScanStats.ReceivedUnrecognizedBlankCode);
        }

        // HasFlag with a combined mask is true only when all three Datamatrix bits are set. Of the
        // sets mapped by BlankConfiguration, only Training and Written allow all three.
        if (allowedBlankTypes.HasFlag(BlankBarcodeType.Datamatrix_1 | BlankBarcodeType.Datamatrix_2 |
                                      BlankBarcodeType.Datamatrix_3))
        {
            baseStats.Add(ScanStats.ReceivedWithDefects);
            baseStats.Add(ScanStats.ReceivedWithDefectsFormCode);
            baseStats.Add(ScanStats.ReceivedWithDefectsBlankCode);
            baseStats.Add(ScanStats.ReceivedWithDefectsVariantNumber);
        }

        // Example: an Ordinary subject allowed FormNumber and BlankNumber yields
        // ReceivedRecognized and both unrecognized-code stats. It then gets
        // UnrecognizedVariantNumber, IncorrectVariantDatamatrix and NotReceived, six stats in all.
        // A Poly subject gets no NotReceived.
        switch (subject.BlankSetType)
        {
            case BlankSetType.Poly:
                baseStats.Add(ScanStats.ReceivedBonusInAuditorium);
                baseStats.Add(ScanStats.ReceivedWithIncorrectVariantDatamatrix);
                break;
            case BlankSetType.Brief:
                baseStats.Add(ScanStats.ReceivedAdditionalInAuditorium);
                baseStats.Add(ScanStats.ReceivedWithIncorrectVariantDatamatrix);
                baseStats.Add(ScanStats.NotReceived);
                break;
            case BlankSetType.Ordinary:
                baseStats.Add(ScanStats.ReceivedUnrecognizedVariantNumber);
                baseStats.Add(ScanStats.ReceivedWithIncorrectVariantDatamatrix);
                baseStats.Add(ScanStats.NotReceived);
                break;
            // Every set type not named above, such as Training or Written, also gets the
            // training-style defect stat.
            default:
                baseStats.Add(ScanStats.ReceivedUnrecognizedVariantNumber);
                baseStats.Add(ScanStats.ReceivedWithIncorrectVariantDatamatrix);
                baseStats.Add(ScanStats.ReceivedWithDefectsTrainingStyle);
                baseStats.Add(ScanStats.NotReceived);
                break;
        }
        return baseStats;
    }

    /// <summary>
    /// A fixed pair, the same for every module and subject.
    /// </summary>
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
            ScanStats.WarningOfUnscanned,
            ScanStats.WarningOfIdentification,
            ScanStats.WarningOfMisprint,
            ScanStats.WarningOfUnformed,
            ScanStats.WarningOfMissingBlank,
            ScanStats.WarningUnfilledBlanks,
            ScanStats.WarningUnfilledBlanksOneBlank,
            ScanStats.WarningUnfilledBlanksTwoBlanks,
            ScanStats.WarningFilledBlanksThreeBlanks,
            ScanStats.WarningEmptyBlanks,
            ScanStats.WarningFilledIncorrectFormsCode
        };

        // The missing-blank warning is kept only when all three Datamatrix bits are allowed;
        // RemoveAll leaves the other warnings in their order.
        if (allowedBlankTypes.HasFlag(BlankBarcodeType.Datamatrix_1 | BlankBarcodeType.Datamatrix_2 |
                                      BlankBarcodeType.Datamatrix_3) == false)
            baseStats.RemoveAll(s => s == ScanStats.WarningOfMissingBlank);

        // Every module except Sgia also gets the incorrect-variant-number warning, appended last.
        if (moduleType != ModuleType.Sgia)
            baseStats.Add(ScanStats.ExistsReceivedWithIncorrectVariantNumber);

        return baseStats;
    }
}
