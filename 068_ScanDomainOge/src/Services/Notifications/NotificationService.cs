/*
 * Picks the notification builder for an auditorium by its code and passes the auditorium and blank
 * set into whichever builder is created.
 */
using Scan.Domain.Notifications;
using Scan.Domain.Oge.NotificationBuilders;
using Scan.Domain.Shared.Models.ScanStatistic;
using Scheduler.Core.Enums;

namespace Scan.Domain.Oge.Services.Notifications
{
    internal class NotificationService : Domain.Notifications.NotificationService
    {
        protected override NotificationBuilder Factory(
            ScanAuditorium auditory,
            BlankSetType blankSetType)
        {
            // Code 7777 gives the staff builder, 10000 gives the test builder, and any other code
            // gives the auditorium builder.
            return auditory.AuditoriumCode switch
            {
                7777 => new StaffNotificationBuilder() { Auditory = auditory, BlankSetType = blankSetType },
                10000 => new TestNotificationBuilder() { Auditory = auditory, BlankSetType = blankSetType },
                _ => new AuditoriumNotificationBuilder() { Auditory = auditory, BlankSetType = blankSetType }
            };
        }
    }


}
