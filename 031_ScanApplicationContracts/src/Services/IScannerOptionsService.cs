/*
 * Contract for reading and storing scanner option sets keyed by vendor and model: defaults,
 * per-user saved options and a general lookup. Removal is the only synchronous member.
 */
using Scan.Application.Contracts.Models;

namespace Scan.Application.Contracts.Services;
public interface IScannerOptionsService
{
    Task<ScannerOptions> GetDefaultScannerOptionsAsync(string vendor, string model);

    /// <summary>
    /// Csak a Lan-os szkennerekhez
    /// </summary>
    Task<ScannerOptions> GetScannerOptionListAsync(string deviceName);

    Task SaveUserScannerOptionsAsync(ScannerOptionsInput input);

    Task<ScannerOptions> GetUserScannerOptionsAsync(string vendor, string model);

    Task<ScannerOptions> GetScannerOptionsAsync(string vendor, string model);

    void RemoveUserScannerOptions(string vendor, string model);
}
