/*
 * Outcome of CloseScanSessionAsync: a success flag and an optional error message.
 */
namespace Scan.Application.Contracts.Models;

public class ScanSessionResult
{
    public bool Success { get; set; }
    public string? Error { get; set; }
}
