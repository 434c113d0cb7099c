/*
 * Reads default or stored options as strings by vendor and model, and saves ScannerOptions
 * asynchronously; removing options and building their name are synchronous.
 */
using Scan.Domain.Shared.Models;

namespace Scan.Domain.Shared.Contracts;

public interface IScannerOptionsService
{
    Task<string> GetDefaultScannerOptionsAsync(string vendor, string model);

    Task<string> GetScannerOptionsAsync(string vendor, string model);

    Task SaveScannerOptionsAsync(ScannerOptions options);

    void RemoveScannerOptions(string scannerOptionsName);

    string GetScannerOptionsName(string vendor, string model);
}
