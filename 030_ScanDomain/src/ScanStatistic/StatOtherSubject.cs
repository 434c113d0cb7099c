/*
 * Flags scans marked as belonging to another subject, and flags none for staff parameters.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.ScanStatistic;

/// <summary>
/// Другой предмет.
/// </summary>
public class StatOtherSubject(StatParams statParams) : StatBase(statParams)
{
    /// <inheritdoc />
    protected override Func<IFilterable, bool> GetPredicate()
    {
        // Under IsStaff(), EmptyPredicate replaces the BadFormatType.OtherItem flag test.
        return IsStaff() 
            ? EmptyPredicate
            : s => s.BadFormatType.HasFlag(BadFormatType.OtherItem);
    }
}
