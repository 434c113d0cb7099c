/*
 * Asynchronously builds scan statistics for one auditorium-exam id, either as a full list or as
 * items.
 */
using Scan.Domain.Shared.Models.ScanStatistic;

namespace Scan.Domain.Shared.Contracts;

public interface IScanStatsService
{
    Task<ScanStatList> GetScanStatListAsync(int scanAuditoriumExamId);

    Task<List<StatItem>> GetStatItemsAsync(int scanAuditoriumExamId);
}
