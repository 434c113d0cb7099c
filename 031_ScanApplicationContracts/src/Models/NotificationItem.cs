/*
 * One notification, with a numeric code, message text and a CanExport flag tied to it.
 */
namespace Scan.Application.Contracts.Models;

public class NotificationItem
{
    public int NotificationCode { get; set; }
    public bool CanExport { get; set; }
    public string Message { get; set; }
}
