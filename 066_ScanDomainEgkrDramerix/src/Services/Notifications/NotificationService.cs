/*
 * Picks a notification builder for a scanned auditorium, first by its auditorium code and then by
 * the blank set type. It passes the auditorium and the blank set type to whichever builder it
 * creates.
 */
using System;
using Scan.Domain.Egkr.Dramerix.NotificationBuilders;
using Scan.Domain.Notifications;
using Scan.Domain.Shared.Models.ScanStatistic;
using Scheduler.Core.Enums;

namespace Scan.Domain.Egkr.Dramerix.Services.Notifications
{
    /// <summary>
    /// Message generator for the scanner interface
    /// </summary>
    internal class NotificationService : Domain.Notifications.NotificationService
    {
        /// <summary>
        /// Серийный генератор Сообщения
        /// </summary>
        /// <param name="auditory"></param>
        /// <param name="blankSetType"></param>
        /// <returns></returns>
        protected override NotificationBuilder Factory(ScanAuditorium auditory, BlankSetType blankSetType)
        {
            // The auditorium code is checked before the blank set type, so code 7777 always yields
            // the staff builder and 10000 the test builder, whatever blankSetType is passed.
            switch (auditory.AuditoriumCode)
            {
                case 7777: return new StaffNotificationBuilder { Auditory =  auditory, BlankSetType = blankSetType};
                case 10000: return new TestNotificationBuilder { Auditory =  auditory, BlankSetType = blankSetType};
                default:
                    switch (blankSetType)
                    {
                        case BlankSetType.Default: return new BasicMathExamNotificationBuilder { Auditory =  auditory, BlankSetType = blankSetType};
                        case BlankSetType.Voice: return new VoiceExamNotificationBuilder { Auditory =  auditory, BlankSetType = blankSetType};
                        case BlankSetType.Written: return new WrittenExamNotificationBuilder { Auditory =  auditory, BlankSetType = blankSetType};
                        case BlankSetType.Kege: return new KegeExamNotificationBuilder { Auditory =  auditory, BlankSetType = blankSetType};
                        // For every other auditorium code, a blank set type outside the four
                        // listed throws. For example, code 12 with Kege gets the Kege builder, but
                        // code 12 with an unlisted type gets an exception.
                        default:
                            throw new ArgumentOutOfRangeException(nameof(blankSetType), blankSetType, @"Неверный тип предмета!");
                    }
            }
        }

    }
}
