namespace Scan.Application.Contracts.Models;

/// <summary>
/// Carries the scan auditorium exam ids whose notifications are requested.
/// </summary>
public class NotificationRequest
{
    public List<int> ScanAuditoriumExamIds { get; set; }
}
