/*
 * Processes scanned images, given either a file name with a format, raw bytes, an input object
 * with a cancellation token, or an existing scan id. It also opens and closes the scan sessions
 * that the images belong to.
 */
using Scan.Application.Contracts.Models;

namespace Scan.Application.Contracts.Services;

public interface IScanProcessService
{
    Task ProcessImageAsync(string fileName, string imageFormat, int examModuleId, int scanSessionId);
    Task ProcessImageAsync(string fileName, byte[] fileData, int examModuleId, int scanSessionId);
    Task ProcessImageAsync(ProcessImageInput input, CancellationToken token);
    Task<int> CreateScanSessionAsync(Scanner scanner, int scanAuditoriumExamId);
    Task<ScanSessionResult> CloseScanSessionAsync(int scanSessionId);
    /// <summary>
    /// InitRecognitionModule has no Async suffix but returns a Task, so callers still need to await
    /// it.
    /// </summary>
    Task InitRecognitionModule();
    Task ProcessImageAsync(Guid scanId);
}
