/*
 * Gets notification items for one scan auditorium exam, or NotificationList groups for several ids
 * in one call.
 */
using Scan.Application.Contracts.Models;

namespace Scan.Application.Contracts.Services;

public interface INotificationService
{
    Task<List<NotificationItem>> GetNotificationsAsync(int scanAuditoriumExamId);

    Task<List<NotificationList>> GetNotificationsAsync(IEnumerable<int> scanAuditoriumExamIds);
}
