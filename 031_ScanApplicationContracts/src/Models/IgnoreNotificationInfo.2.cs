/*
 * Tells whether notifications are ignored for an auditorium and whether that flag can be set.
 */
namespace Scan.Application.Contracts.Models;

public class IgnoreNotificationInfo
{
    public bool CanSet { get; set; }
    public bool IsIgnoreNotifications { get; set; }
}
