/*
 * Reports station-form stickers and M18P form stickers when their page 1 and page 2 counts differ.
 * This applies only to staff or test parameters.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.ScanStatistic;

/// <summary>
/// Смещенные комплекты 18:00.
/// </summary>
public class StatNotFullMash1800 : StatBase
{
    public StatNotFullMash1800(StatParams statParams) : base(statParams)
    {
    }

    /// <inheritdoc />
    public override IEnumerable<IFilterable> Filter(IEnumerable<IFilterable> items)
    {
        // Runs only when IsStaff() or IsTest() holds.
        if (!IsStaff() && !IsTest())
            return Empty;

        var formM18 = items.Where(s => s.BlankType == BlankBarcodeType.StationFormSticker ||
                                       (s.BlankType == BlankBarcodeType.FormSticker && s.BlankSubType == FormStationCodes.M18P))
                           .ToList();

        if (!formM18.Any())
            return Empty;

        var formM18Pg1 = formM18.Count(s => s.PageNo == 1);
        var formM18Pg2 = formM18.Count(s => s.PageNo == 2);

        // Counts of 3 and 2 return all the collected stickers, including any on other pages. Equal
        // counts return Empty.
        return formM18Pg1 == formM18Pg2
                   ? Empty
                   : formM18;
    }
}
