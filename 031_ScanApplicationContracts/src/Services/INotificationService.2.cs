/*
 * Gets the notifications for one scanned auditorium exam, or for several ids at once grouped into
 * a NotificationList per auditorium.
 */
namespace Scan.Application.Contracts.Services;

public interface INotificationService
{
    Task<List<Models.NotificationItem>> GetNotificationsAsync(int scanAuditoriumExamId);
    Task<List<Models.NotificationList>> GetNotificationsAsync(IEnumerable<int> scanAuditoriumExamIds);
}
