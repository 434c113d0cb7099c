/*
 * Flags scans marked as coming from another station, and flags none for staff parameters.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.ScanStatistic;

/// <summary>
/// Другая станция.
/// </summary>
public class StatOtherStation(StatParams statParams) : StatBase(statParams)
{
    /// <inheritdoc />
    protected override Func<IFilterable, bool> GetPredicate()
    {
        // Under IsStaff(), EmptyPredicate replaces the BadFormatType.OtherStation flag test.
        return IsStaff()
            ? EmptyPredicate
            : s => s.BadFormatType.HasFlag(BadFormatType.OtherStation);
    }
}
