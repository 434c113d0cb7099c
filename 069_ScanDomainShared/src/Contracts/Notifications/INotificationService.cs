/*
 * Returns the notification items for one scan auditorium under a given blank-set type.
 */
using Scan.Domain.Shared.Models.Notifications;
using Scan.Domain.Shared.Models.ScanStatistic;
using Scheduler.Core.Enums;

namespace Scan.Domain.Shared.Contracts.Notifications;

public interface INotificationService
{
    IEnumerable<NotificationItem> GetNotifications(ScanAuditorium auditorium, BlankSetType blankSetType);
}
