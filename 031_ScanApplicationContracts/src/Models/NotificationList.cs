/*
 * Groups NotificationItem entries under one scan auditorium exam id and auditorium code, as
 * returned for several ids at once by INotificationService.
 */
namespace Scan.Application.Contracts.Models;

public class NotificationList
{
    public int ScanAuditoriumExamId { get; set; }
    public int AuditoriumCode { get; set; }
    public List<NotificationItem> Items { get; set; }
}
