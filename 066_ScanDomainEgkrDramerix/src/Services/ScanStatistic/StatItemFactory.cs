/*
 * Implements the filterable stat item factory contract without adding any members.
 */
using Scan.Domain.Shared.Contracts.ScanStatistic;

namespace Scan.Domain.Egkr.Dramerix.Services.ScanStatistic
{
    internal class StatItemFactory : IStatItemFactory<IFilterable>
    {
    }
}
