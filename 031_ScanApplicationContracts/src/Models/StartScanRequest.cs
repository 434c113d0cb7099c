/*
 * Request to start scanning, naming the exam module, the scan session and the Scanner to use.
 */
namespace Scan.Application.Contracts.Models;

public class StartScanRequest
{
    public int ExamModuleId { get; set; }
    public int ScanSessionId { get; set; }
    public Scanner Scanner { get; set; }
}
