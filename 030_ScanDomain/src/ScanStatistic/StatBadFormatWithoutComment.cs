/*
 * Narrows StatBadFormat to items with no comment, and by default excludes BadVoters and BadFormat
 * instead of the base's Ok.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.ScanStatistic;

public class StatBadFormatWithoutComment : StatBadFormat
{
    public StatBadFormatWithoutComment(StatParams statParams,
        BadFormatType include = BadFormatType.Blur | BadFormatType.BadResolution | BadFormatType.BadSize |
                                BadFormatType.WhiteEdges | BadFormatType.ExtraInformation | BadFormatType.WrongStation,
        BadFormatType exclude = BadFormatType.BadVoters | BadFormatType.BadFormat) : base(statParams, include, exclude)
    {
    }

    protected override Func<IFilterable, bool> GetPredicate()
    {
        var predicate = base.GetPredicate();
        // The base predicate is fetched once and reused for each item. A null or empty Comment is
        // required, so a commented scan is left out even when its flags match.
        return s => predicate(s) && string.IsNullOrEmpty(s.Comment);
    }
}
