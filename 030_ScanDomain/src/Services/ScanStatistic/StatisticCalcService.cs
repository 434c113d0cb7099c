/*
 * Answers statistic queries over scanned items. Filter and Count ask the factory for a filter
 * matching the statistic and its parameters, then apply it to the items. GetMissingRequiredForms
 * names the required form types that no item covers. The constructor dependencies sit behind
 * virtual properties, so a subclass can replace them.
 */
using Kim.Common.Infrastructure.Enums;
using Kim.Extension;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.Services.ScanStatistic;

public class StatisticCalcService(
    IStatItemFactory<IFilterable> factory,
    IBlankConfiguration blankConfiguration
)
    : IStatisticCalcService
{
    #region IStatisticCalcService

    protected virtual IStatItemFactory<IFilterable> Factory { get; } = factory;
    protected virtual IBlankConfiguration BlankConfiguration { get; } = blankConfiguration;

    public virtual IEnumerable<IFilterable> Filter(ScanStats scanStat, StatParams statParams,
        IEnumerable<IFilterable> items)
    {
        // A statistic for which the factory returns no filter gives an empty sequence here and
        // zero in Count.
        return Factory.Create(scanStat, statParams)?.Filter(items) ?? [];
    }

    public virtual int Count(ScanStats scanStat, StatParams statParams, IEnumerable<IFilterable> items)
    {
        return Factory.Create(scanStat, statParams)?.Count(items) ?? 0;
    }

    public virtual string GetMissingRequiredForms(StatParams statParams, IEnumerable<IFilterable> items)
    {
        // The required types are materialized once, because both branches below read them.
        var requiredFormTypes = BlankConfiguration.GetRequiredFormTypes(statParams).ToArray();

        if (items == null || !items.Any())
        {
            return string.Join(", ", requiredFormTypes.Select(mf => mf.GetDescription(", ")));
        }

        var formCodes = items.Select(d => d.BlankSubType).Distinct();

        // Except also removes duplicate required types. For example, required A, B, C with items
        // covering B gives the text for A and C.
        var result = requiredFormTypes.Except(formCodes);

        return string.Join(", ", result.Select(mf => mf.GetDescription(", ")));
    }

    #endregion
}
