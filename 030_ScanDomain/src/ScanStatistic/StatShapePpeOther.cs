/*
 * Selects form stickers with the Empty subtype, only for staff parameters.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.ScanStatistic;

public class StatShapePpeOther : StatBase
{
    public StatShapePpeOther(StatParams statParams) : base(statParams)
    {
    }

    /// <inheritdoc />
    protected override Func<IFilterable, bool> GetPredicate()
    {
        // The staff check runs the other way round from StatOtherStation: non-staff parameters get
        // EmptyPredicate.
        return IsStaff()
            ? s => s.BlankType == BlankBarcodeType.FormSticker && s.BlankSubType == FormStationCodes.Empty
            : EmptyPredicate;
    }
}
