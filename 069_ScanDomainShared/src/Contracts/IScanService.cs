/*
 * Loads an auditorium-exam's scans, with originals and deleted ones only on request, and one
 * scan's info by Guid.
 */
using Scan.Domain.Shared.Entities;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.Shared.Contracts;

public interface IScanService
{
    Task<List<ScanMetadata>> GetDomainScansAsync(int scanAuditoriumExamId, bool includeOriginal = false, bool includeDeleted = false);

    Task<ScanInfo> GetScanInfoAsync(Guid scanId);
}
