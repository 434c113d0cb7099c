/*
 * Returns every scan of the configured subject whose EAN-13 occurs more than once, or nothing when
 * IsStaff() holds.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Extensions;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.ScanStatistic;

/// <summary>
/// Дубликаты.
/// </summary>
public class StatDuplicates(StatParams statParams) : StatBase(statParams)
{
    /// <inheritdoc />
    public override IEnumerable<IFilterable> Filter(IEnumerable<IFilterable> items)
    {
        // A scan needs a non-empty Ean13, a BlankType whose bits all lie inside the mask, no
        // BadBarcode flag and the parameters' subject code. Grouping by GetEan13() keeps only
        // groups of two or more, so three scans sharing a code are all returned.
        return IsStaff() 
            ? Empty 
            : items
                .Where(s => !string.IsNullOrEmpty(s.Ean13))
                .Where(s => (BlankBarcodeType.Blank | BlankBarcodeType.Form | BlankBarcodeType.AdjustSticker |
                             BlankBarcodeType.Marking | BlankBarcodeType.Staff).HasFlag(s.BlankType))
                .Where(s => !s.BadFormatType.HasFlag(BadFormatType.BadBarcode))
                .Where(s => s.SubjectCode == StatParams.Subject.SubjectCode)
                .GroupBy(s => s.GetEan13())
                .Where(g => g.Count() > 1)
                .SelectMany(g => g)
                .ToList();
    }
}
