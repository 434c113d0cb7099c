/*
 * Contract for scanner devices: listing those found, scanning one page into a byte array, or
 * scanning a batch into an output folder.
 */
using Scan.Application.Contracts.Models;

namespace Scan.Application.Contracts.Services;
public interface IScannerService
{
    /// <summary>
    /// A megtalált szkenner eszközök
    /// </summary>
    Task<List<Scanner>> ListDevicesAsync();

    /// <summary>
    /// Only the single scan accepts a cancellation token.
    /// </summary>
    Task<byte[]> ScanSingleAsync(string deviceName, string format, Dictionary<string, string>? options = null, CancellationToken cancellationToken = default);

    Task ScanBatchAsync(string deviceName, string format, string outputFolder, Dictionary<string, string>? options = null);
}
