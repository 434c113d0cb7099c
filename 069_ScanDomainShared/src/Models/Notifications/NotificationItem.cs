/*
 * One notification with its state, code and message text.
 */
using Scan.Domain.Shared.Enums;

namespace Scan.Domain.Shared.Models.Notifications;

public class NotificationItem
{
    public NotificationState State { get; set; }

    public NotificationCode Code { get; set; }

    public string Message { get; set; }
}
