using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.ScanStatistic;

/// <summary>
/// Другой регион/станция.
/// </summary>
public class StatOtherRegionOrStation(StatParams statParams) : StatBase(statParams)
{
    /// <inheritdoc />
    protected override Func<IFilterable, bool> GetPredicate() =>
        s => s.BadFormatType.HasFlag(BadFormatType.OtherRegionOrStation);
}
