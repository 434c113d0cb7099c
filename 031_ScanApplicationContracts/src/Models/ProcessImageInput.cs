/*
 * Bundles the file name, exam module id and scan session id that one ProcessImageAsync overload
 * takes along with a CancellationToken.
 */
namespace Scan.Application.Contracts.Models;

public class ProcessImageInput
{
    public string FileName { get; set; }
    public int ExamModuleId { get; set; }
    public int ScanSessionId { get; set; }
}
