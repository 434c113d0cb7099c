/*
 * Counts complete sets for the configured subject as the smallest count among the blank types one
 * set needs. The needed types depend on the subject's BlankSetType. Only Count is usable; Filter
 * throws.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;
using Scheduler.Core.Enums;

namespace Scan.Domain.ScanStatistic;

/// <summary>
/// Полные комплекты.
/// </summary>
public class StatFullWork(StatParams statParams) : StatBase(statParams)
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
            // Attach needs one Blank and one Form, so 5 blanks and 3 forms give 3 sets.
            case BlankSetType.Attach:
            {
                // КИМ
                var kimCount = itemList.Count(b => b.BlankType == BlankBarcodeType.Blank);
                var anketaCount = itemList.Count(b => b.BlankType == BlankBarcodeType.Form);
                return Math.Min(kimCount, anketaCount);
            }
            // For these two set types, each Blank counts as a set on its own.
            case BlankSetType.AttachDupl: // Комплект не выдается
            case BlankSetType.AttachCi: // Комплект не выдается
                return itemList.Count(b => b.BlankType == BlankBarcodeType.Blank);
            // Other set types also need an AdjustSticker and a Marking, so counts of 4, 4, 3 and 5
            // give 3 sets.
            default:
            {
                var kimCount = itemList.Count(b => b.BlankType == BlankBarcodeType.Blank);
                var anketaCount = itemList.Count(b => b.BlankType == BlankBarcodeType.Form);
                var nastorojkaCount = itemList.Count(b => b.BlankType == BlankBarcodeType.AdjustSticker);
                var cobwebbedCount = itemList.Count(b => b.BlankType == BlankBarcodeType.Marking);
                return Math.Min(Math.Min(kimCount, anketaCount), Math.Min(nastorojkaCount, cobwebbedCount));
            }
        }
    }
}
