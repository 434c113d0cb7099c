/*
 * Chooses the notification builder whose check list applies to a scanned auditorium and blank set
 * type. It also sets the builder's Auditory and BlankSetType, which the builders read when they
 * fill their check lists.
 */
using Scan.Domain.Notifications;
using Scan.Domain.Shared.Models.ScanStatistic;
using Scan.Domain.Ege.NotificationBuilders;
using Scheduler.Core.Enums;
using Scan.Domain.Shared.Enums;

namespace Scan.Domain.Ege.Services.Notifications;

internal class NotificationService : Scan.Domain.Notifications.NotificationService
{
    /// <summary>
    /// The auditorium code is tested first, so the Staff and Test auditoriums get their own
    /// builders whatever the blank set type is. Every other code is dispatched on BasicMath, Voice,
    /// Written or Kege, and any other value throws ArgumentOutOfRangeException naming blankSetType.
    /// </summary>
    protected override NotificationBuilder Factory(ScanAuditorium auditory, BlankSetType blankSetType)
    {
        return auditory.AuditoriumCode switch
        {
            (int)AuditoriumCodes.Staff => new StaffNotificationBuilder {Auditory = auditory, BlankSetType = blankSetType},
            (int)AuditoriumCodes.Test => new TestNotificationBuilder {Auditory = auditory, BlankSetType = blankSetType},
            _ => blankSetType switch
            {
                BlankSetType.BasicMath => new BasicMathExamNotificationBuilder {Auditory = auditory, BlankSetType = blankSetType},
                BlankSetType.Voice => new VoiceExamNotificationBuilder {Auditory = auditory, BlankSetType = blankSetType},
                BlankSetType.Written => new WrittenExamNotificationBuilder {Auditory = auditory, BlankSetType = blankSetType},
                BlankSetType.Kege => new KegeExamNotificationBuilder {Auditory = auditory, BlankSetType = blankSetType},
                _ => throw new ArgumentOutOfRangeException(nameof(blankSetType), blankSetType, "Неверный тип предмета!")
            }
        };
    }
}
