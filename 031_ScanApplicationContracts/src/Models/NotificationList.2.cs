/*
 * Groups notification items under one scanned auditorium exam id and its auditorium code, the
 * shape the batch GetNotificationsAsync returns.
 */
namespace Scan.Application.Contracts.Models;

public class NotificationList
{
    public int ScanAuditoriumExamId { get; set; }
    public int AuditoriumCode { get; set; }
    public List<NotificationItem> Items { get; set; }
}
