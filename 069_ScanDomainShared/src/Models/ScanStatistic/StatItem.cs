/*
 * The actual count for one statistic type, with an expected total that can be null.
 */
using Scan.Domain.Shared.Enums;

namespace Scan.Domain.Shared.Models.ScanStatistic;

public class StatItem
{
    public ScanStats StatType { get; set; }
    public int ActualCount { get; set; }
    /// <summary>
    /// Ожидаемое количество
    /// </summary>
    public int? TotalCount { get; set; }
}
