/*
 * Begin and end times of scanning, which GetSessionInfoAsync returns for an exam module.
 */
namespace Scan.Application.Contracts.Models;

public class ScanSessionInfo
{
    public DateTime BeginScan { get; set; }
    public DateTime EndScan { get; set; }
}
