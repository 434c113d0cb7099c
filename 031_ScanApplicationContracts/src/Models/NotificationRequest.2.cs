/*
 * Carries the scanned auditorium exam ids for which notifications are requested in one batch.
 */
namespace Scan.Application.Contracts.Models;

public class NotificationRequest
{
    public List<int> ScanAuditoriumExamIds { get; set; }
}
