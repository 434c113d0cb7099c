/*
 * Statistic whose predicate accepts every item, so Filter returns the whole input and Count
 * returns its full size.
 */
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.ScanStatistic;

public class StatAll : StatBase
{
    public StatAll(StatParams statParams) : base(statParams)
    {
    }

    protected override Func<IFilterable, bool> GetPredicate()
    {
        return _ => true;
    }
}
