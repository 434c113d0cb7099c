/*
 * Builds the notification check list for the staff auditorium, which NotificationService picks
 * whatever the blank set type is.
 */
using Scan.Domain.Notifications;
using Scan.Domain.Shared.Enums;

namespace Scan.Domain.Ege.NotificationBuilders;

public class StaffNotificationBuilder : NotificationBuilder
{
    /// <summary>
    /// Unlike the exam builders, this one never reads Auditory, so every state is fixed.
    /// </summary>
    public override NotificationBuilder BuildCheckList()
    {
        CheckList.Add(NotificationCode.StaffSubjectCodeMismatch, NotificationState.Error);
        CheckList.Add(NotificationCode.IgnoringBlankEmptiness, NotificationState.Disable);
        CheckList.Add(NotificationCode.StrikethroughStaff, NotificationState.Disable);
        CheckList.Add(NotificationCode.SubjectCodeMismatch, NotificationState.Disable);
        CheckList.Add(NotificationCode.StaffCodeNotExists, NotificationState.Error);
        CheckList.Add(NotificationCode.ExamEnded, NotificationState.Disable);
        CheckList.Add(NotificationCode.AcceptedToScan, NotificationState.Disable);
        return this;
    }
}
