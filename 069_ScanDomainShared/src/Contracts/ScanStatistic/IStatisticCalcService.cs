/*
 * Non-generic statistics over IFilterable items: filters or counts them for a ScanStats value and
 * its parameters, and reports missing required forms as a string.
 */
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.Shared.Contracts.ScanStatistic;

public interface IStatisticCalcService
{
    IEnumerable<IFilterable> Filter(ScanStats scanStat, StatParams statParams, IEnumerable<IFilterable> items);

    int Count(ScanStats scanStat, StatParams statParams, IEnumerable<IFilterable> items);

    string GetMissingRequiredForms(StatParams statParams, IEnumerable<IFilterable> items);
}
