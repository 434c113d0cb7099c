/*
 * Maps each ScanStats value to the statistic object that computes it for one StatParams.
 * Blank-count stats share StatBlanks and differ only in the BlankBarcodeType filter passed in.
 * Blanks combines the Registration, Work and OldScanPackage flags. The other cases each get a
 * dedicated class, and every call creates a new instance built from the given parameters.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.ScanStatistic;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.Ege.Services.ScanStatistic;

/// <summary>
/// Create returns null for any value not in the switch. That includes every stat listed by the
/// auditorium, test and staff builders in this assembly.
/// </summary>
class StatItemFactory : IStatItemFactory<IFilterable>
{
    // the statistic that counts each stat of the shared list; a stat without one counts as zero
    public IStat<IFilterable> Create(ScanStats scanStat, StatParams statParams) => scanStat switch
    {
        ScanStats.All => new StatAll(statParams),
        ScanStats.Registration => new StatBlanks(statParams, BlankBarcodeType.Registration),
        ScanStats.Answer1 => new StatBlanks(statParams, BlankBarcodeType.Work),
        ScanStats.Answer2 => new StatBlanks(statParams, BlankBarcodeType.OldScanPackage),
        ScanStats.Answer2Sh1 => new StatBlanks(statParams, BlankBarcodeType.Datamatrix_1),
        ScanStats.Answer2Sh2 => new StatBlanks(statParams, BlankBarcodeType.Datamatrix_2),
        ScanStats.Dop => new StatBlanks(statParams, BlankBarcodeType.Datamatrix_3),
        ScanStats.Blanks => new StatBlanks(statParams,
            BlankBarcodeType.Registration | BlankBarcodeType.Work | BlankBarcodeType.OldScanPackage),
        ScanStats.Unknown => new StatBlanks(statParams, BlankBarcodeType.Unknown),
        ScanStats.Ved => new StatVed(statParams),
        ScanStats.Forms => new StatForms(statParams),
        ScanStats.AuditoriumForms => new StatAuditoriumForms(statParams),
        ScanStats.StaffForms => new StatStaffForms(statParams),
        ScanStats.ShapePpeOther => new StatShapePpeOther(statParams),
        ScanStats.Empty => new StatEmpty(statParams),
        ScanStats.Duplicates => new StatDuplicates(statParams),
        ScanStats.FullWorks => new StatFullWork(statParams),
        ScanStats.NotFullWorks => new StatNotFullWork(statParams),
        ScanStats.OtherSubject => new StatOtherSubject(statParams),
        ScanStats.OtherStation => new StatOtherStation(statParams),
        ScanStats.OtherRegionOrStation => new StatOtherRegionOrStation(statParams),
        ScanStats.NotFullMash => new StatNotFullMash1800(statParams),
        ScanStats.NotFullVed => new StatNotFullVed(statParams),
        ScanStats.BadFormat => new StatBadFormat(statParams),
        ScanStats.BadFormatWithoutComment => new StatBadFormatWithoutComment(statParams),
        ScanStats.WrongSequence => new StatWrongSequence(statParams),
        _ => null
    };
}
