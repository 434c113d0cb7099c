using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.ScanStatistic;

/// <summary>
/// Пустые заготовки.
/// </summary>
public class StatEmpty(StatParams statParams) : StatBase(statParams)
{
    /// <inheritdoc />
    protected override Func<IFilterable, bool> GetPredicate() => 
        EmptyPredicate;
}
