/*
 * Creates the IStat for a given ScanStats value and StatParams.
 */
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.Shared.Contracts.ScanStatistic;

public interface IStatItemFactory<T> where T : IFilterable
{
    IStat<T> Create(ScanStats scanStat, StatParams statParams);
}
