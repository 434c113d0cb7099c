/*
 * One row per exam from IVoiceExportService.GetListAsync: KIM and BrNumber, answer count and total
 * answer duration; both timestamps stay null until set.
 */
namespace Voice.Application.Contracts.Models;

public class VoiceExamExportItem
{
    public string BrNumber { get; set; }
    public string KimNumber { get; set; }
    public DateTime? EndExamDateTime { get; set; }
    public int TotalAnswerDuration { get; set; }
    public int AnswerCount { get; set; }
    public DateTime? SaveDateTime { get; set; }
}
