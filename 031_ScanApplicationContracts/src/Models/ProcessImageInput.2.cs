/*
 * Names an image file plus the exam module and scan session ids, the input of the cancellable
 * ProcessImageAsync overload.
 */
namespace Scan.Application.Contracts.Models;

public class ProcessImageInput
{
    public string FileName { get; set; }
    public int ExamModuleId { get; set; }
    public int ScanSessionId { get; set; }
}
