/*
 * Returns the scans sorted; the void methods change the passed scans' sequence and next-blank
 * flags.
 */
using Scan.Domain.Shared.Entities;

namespace Scan.Domain.Shared.Contracts.Sorting;

public interface ISortingService
{
    List<ScanMetadata> Sort(List<ScanMetadata> scans);

    void ChangeSequence(IEnumerable<ScanMetadata> scans);

    void UpdateNotFoundNextBlank(IEnumerable<ScanMetadata> scans);
    
}
