/*
 * Counts scans flagged with image-format problems. An item matches when its BadFormatType shares
 * at least one flag with the include set that is not also in the exclude set.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.ScanStatistic;

public class StatBadFormat : StatBase
{
    private readonly BadFormatType _include;
    private readonly BadFormatType _exclude;

    public StatBadFormat(StatParams statParams,
        BadFormatType include = BadFormatType.Blur | BadFormatType.BadResolution | BadFormatType.BadSize |
                                BadFormatType.WhiteEdges | BadFormatType.ExtraInformation | BadFormatType.WrongStation,
        BadFormatType exclude = BadFormatType.Ok) : base(statParams)
    {
        _include = include;
        _exclude = exclude;
    }

    protected override Func<IFilterable, bool> GetPredicate()
    {
        return IsMatch;
    }

    private bool IsMatch(IFilterable s)
    {
        // Example: with include Blur|BadSize and exclude BadSize, an item flagged only BadSize
        // leaves zero in both terms and fails. An item flagged Blur|BadSize keeps Blur and passes.
        return ((int)s.BadFormatType & ~(int)_exclude) != 0 &&
               ((int)_include & ~(int)_exclude & (int)s.BadFormatType) != 0;
    }
}
