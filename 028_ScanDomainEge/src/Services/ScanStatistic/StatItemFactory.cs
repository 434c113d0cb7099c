using Scan.Domain.Shared.Contracts.ScanStatistic;

namespace Scan.Domain.Ege.Services.ScanStatistic;

/// <summary>
/// Declares no members of its own; it only serves as the IFilterable item factory.
/// </summary>
class StatItemFactory : IStatItemFactory<IFilterable>
{
}
