/*
 * Start and end times of scanning, both required DateTime values.
 */
namespace Scan.Application.Contracts.Models;

public class ScanSessionInfo
{
    public DateTime BeginScan { get; set; }
    public DateTime EndScan { get; set; }
}
