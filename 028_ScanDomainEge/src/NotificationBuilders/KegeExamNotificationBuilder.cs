/*
 * Fills the inherited CheckList for Kege exam blanks with the same codes and states, in the same
 * order, as the basic-math builder. Blacklist and UnknownVariant follow the auditorium's
 * IgnoreNotifications flag, and every other code has a fixed Error or Disable state.
 */
using Scan.Domain.Notifications;
using Scan.Domain.Shared.Enums;

namespace Scan.Domain.Ege.NotificationBuilders;

internal class KegeExamNotificationBuilder : NotificationBuilder
{
    public override NotificationBuilder BuildCheckList()
    {
        CheckList.Add(NotificationCode.BadRecognizeSeries, NotificationState.Error);
        CheckList.Add(NotificationCode.BadRecognizeNumber, NotificationState.Error);
        CheckList.Add(NotificationCode.Blacklist, Auditory.IgnoreNotifications ? NotificationState.Disable : NotificationState.Error);
        CheckList.Add(NotificationCode.DoubleScan, NotificationState.Error);
        CheckList.Add(NotificationCode.SubjectCodeMismatch, NotificationState.Error);
        CheckList.Add(NotificationCode.UnknownVariant, Auditory.IgnoreNotifications ? NotificationState.Disable : NotificationState.Error);
        CheckList.Add(NotificationCode.PersonalCodeNotExists, NotificationState.Error);
        CheckList.Add(NotificationCode.ExitDone, NotificationState.Disable); //14
        CheckList.Add(NotificationCode.NoBlank, NotificationState.Disable); //15
        CheckList.Add(NotificationCode.BackScanner, NotificationState.Disable); //16
        CheckList.Add(NotificationCode.NoPhoto, NotificationState.Disable); //17
        // FormatSpecificationMismatch stays Error, while the four codes just above it are always
        // disabled for this blank set.
        CheckList.Add(NotificationCode.FormatSpecificationMismatch, NotificationState.Error);
        CheckList.Add(NotificationCode.ExamEnded, NotificationState.Disable);
        CheckList.Add(NotificationCode.AcceptedToScan, NotificationState.Disable);
        return this;
    }
}
