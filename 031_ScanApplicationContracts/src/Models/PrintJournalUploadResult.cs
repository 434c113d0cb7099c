namespace Scan.Application.Contracts.Models;

/// <summary>
/// Reports the outcome of uploading one file: its name, a success flag and a reason string.
/// </summary>
public class PrintJournalUploadResult
{
    public string FileName { get; set; }
    public bool Success { get; set; }
    public string Reason { get; set; }
}
