/*
 * Three empty interfaces over IStatsBuilder telling auditorium, test and staff builders apart.
 */
namespace Scan.Domain.Shared.Contracts.ScanStatistic;

public interface IAuditoriumStatsBuilder : IStatsBuilder
{
}

public interface ITestStatsBuilder : IStatsBuilder
{
}

public interface IStaffStatsBuilder : IStatsBuilder
{
}
