/*
 * Outcome of uploading one print journal file: its name, a success flag and the reason text.
 */
namespace Scan.Application.Contracts.Models;

public class PrintJournalUploadResult
{
    public string FileName { get; set; }
    public bool Success { get; set; }
    public string Reason { get; set; }
}
