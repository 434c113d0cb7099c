namespace Scan.Application.Contracts.Models;

/// <summary>
/// A change-log entry: the auditorium counts plus when, by whom and by which action they changed.
/// </summary>
public class ScanAuditoriumLog : ScanAuditoriumBase
{
    public DateTime ChangeDate { get; set; }
    public string Editor { get; set; }
    public string ActionType { get; set; }
}
