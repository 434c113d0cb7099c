/*
 * Measures how far the configured subject's blank counts drift apart: the largest per-type count
 * minus the smallest, among the types one set needs. Set types AttachDupl and AttachCi yield zero.
 * Only Count is usable; Filter throws.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;
using Scheduler.Core.Enums;

namespace Scan.Domain.ScanStatistic;

/// <summary>
/// Смещённые комплекты.
/// </summary>
public class StatNotFullWork(StatParams statParams) : StatBase(statParams)
{
    /// <inheritdoc />
    public override IEnumerable<IFilterable> Filter(IEnumerable<IFilterable> items)
    {
        throw new NotSupportedException();
    }
    /// <inheritdoc />
    public override int Count(IEnumerable<IFilterable> items)
    {
        if (IsStaff()) 
            return 0;

        // Returns zero when there is no scan, or when every scan belongs to another subject or is
        // a Staff blank.
        if (!items.Any() || items.All(b => b.SubjectCode != StatParams.Subject.SubjectCode || b.BlankType == BlankBarcodeType.Staff))
            return 0;

        var itemList = items.Where(b => b.SubjectCode == StatParams.Subject.SubjectCode).ToList();

        var blankSet = StatParams.Subject.BlankSetType;

        switch (blankSet)
        {
            case BlankSetType.Attach:
            {
                // КИМ 
                var kimCount = itemList.Count(b => b.BlankType == BlankBarcodeType.Blank);
                var anketaCount = itemList.Count(b => b.BlankType == BlankBarcodeType.Form);
                // For example, 5 blanks and 3 forms give 2.
                return Math.Max(kimCount, anketaCount) - Math.Min(kimCount, anketaCount);
            }
            // No offset is counted for these set types.
            case BlankSetType.AttachDupl: // Комплект не выдается
            case BlankSetType.AttachCi: // Комплект не выдается
                return 0;
            default:
            {
                var kimCount = itemList.Count(b => b.BlankType == BlankBarcodeType.Blank);
                var anketaCount = itemList.Count(b => b.BlankType == BlankBarcodeType.Form);
                var nastorojkaCount = itemList.Count(b => b.BlankType == BlankBarcodeType.AdjustSticker);
                var cobwebbedCount = itemList.Count(b => b.BlankType == BlankBarcodeType.Marking);
                // Counts of 4, 4, 3 and 5 give 5 minus 3, which is 2. The result is a spread
                // between counts, not a total of unmatched scans.
                var min = Math.Min(Math.Min(kimCount, anketaCount), Math.Min(nastorojkaCount, cobwebbedCount));
                return Math.Max(Math.Max(kimCount, anketaCount), Math.Max(nastorojkaCount, cobwebbedCount)) - min;
            }
        }
    }
}
