/*
 * GetNotifications runs a fixed sequence: the subclass's Factory creates a builder for the
 * auditorium and blank set type, BuildCheckList fills it, and BuildReport returns the items
 * lazily.
 */
using Scan.Domain.Shared.Contracts.Notifications;
using Scan.Domain.Shared.Models.Notifications;
using Scan.Domain.Shared.Models.ScanStatistic;
using Scheduler.Core.Enums;

namespace Scan.Domain.Notifications;

public abstract class NotificationService : INotificationService
{
    protected abstract NotificationBuilder Factory(ScanAuditorium auditory, BlankSetType blankSetType);

    public IEnumerable<NotificationItem> GetNotifications(ScanAuditorium auditory, BlankSetType blankSetType)
    {
        return Factory(auditory, blankSetType).BuildCheckList().BuildReport();
    }
}
