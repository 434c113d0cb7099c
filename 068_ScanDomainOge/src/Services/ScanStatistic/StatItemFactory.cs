/*
 * Declares an empty implementation of IStatItemFactory over IFilterable, registered as transient.
 */
using Scan.Domain.Shared.Contracts.ScanStatistic;

namespace Scan.Domain.Oge.Services.ScanStatistic
{
    internal class StatItemFactory : IStatItemFactory<IFilterable>
    {
    }
}
