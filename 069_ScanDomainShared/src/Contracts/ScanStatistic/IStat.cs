/*
 * One statistic over IFilterable items: it selects the matching items and counts them.
 */
namespace Scan.Domain.Shared.Contracts.ScanStatistic;

public interface IStat<T> where T : IFilterable
{
    IEnumerable<T> Filter(IEnumerable<T> items);

    int Count(IEnumerable<T> items);
}
