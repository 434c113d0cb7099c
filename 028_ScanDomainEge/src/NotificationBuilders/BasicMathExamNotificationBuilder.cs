/*
 * Marks each notification code that is checked for basic-math exam blanks as either Error or
 * Disable in the inherited CheckList. Most codes have a fixed state, and two depend on the
 * auditorium the builder is created for.
 */
using Scan.Domain.Notifications;
using Scan.Domain.Shared.Enums;

namespace Scan.Domain.Ege.NotificationBuilders;

internal class BasicMathExamNotificationBuilder : NotificationBuilder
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
        CheckList.Add(NotificationCode.ExitDone, NotificationState.Disable);
        CheckList.Add(NotificationCode.NoBlank, NotificationState.Disable);
        CheckList.Add(NotificationCode.BackScanner, NotificationState.Disable);
        CheckList.Add(NotificationCode.NoPhoto, NotificationState.Disable);
        CheckList.Add(NotificationCode.FormatSpecificationMismatch, NotificationState.Error);
        CheckList.Add(NotificationCode.ExamEnded, NotificationState.Disable);
        CheckList.Add(NotificationCode.AcceptedToScan, NotificationState.Disable);
        // Returns the same builder so further calls can be chained.
        return this;
    }
}
