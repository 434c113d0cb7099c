/*
 * Result of closing a scan session: a success flag and an error message.
 */
namespace Scan.Application.Contracts.Models;

public class ScanSessionResult
{
    public bool Success { get; set; }
    public string Error { get; set; }
}
