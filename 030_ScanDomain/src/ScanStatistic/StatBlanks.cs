/*
 * Counts blanks whose barcode type lies within the include flags, by default answer, control and
 * form blanks.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.ScanStatistic;

public class StatBlanks : StatBase
{
    private readonly BlankBarcodeType _include;

    public StatBlanks(StatParams statParams, BlankBarcodeType include = BlankBarcodeType.Asnwer | BlankBarcodeType.Control | BlankBarcodeType.Form) : base(statParams)
    {
        _include = include;
    }

    protected override Func<IFilterable, bool> GetPredicate()
    {
        // HasFlag needs every bit of the item's type to be in _include, so a type that also
        // carries a bit outside it fails.
        return s => _include.HasFlag(s.BlankType);
    }
}
