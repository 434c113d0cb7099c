/*
 * Fills the shared notification check list for an auditorium, marking each notification code as
 * shown or hidden and returning the builder so calls can chain. Two codes follow the auditorium's
 * IgnoreNotifications setting, and every other code has a fixed state.
 */
using Scan.Domain.Notifications;
using Scan.Domain.Shared.Enums;

namespace Scan.Domain.Oge.NotificationBuilders;

internal class AuditoriumNotificationBuilder : NotificationBuilder
{
	public override NotificationBuilder BuildCheckList()
	{
		CheckList.Add(NotificationCode.SessionEmpty, NotificationState.Show);
		CheckList.Add(NotificationCode.ScannerNotConfigured, NotificationState.Show);
		// When Auditory.IgnoreNotifications is true, both exceeding-blank warnings (this one and
		// ExceedingBlanksProtocol) are hidden, and otherwise both show. An auditorium can
		// therefore silence blank-count excess without affecting the other notifications.
		CheckList.Add(NotificationCode.ExceedingExpectBlank,
			Auditory.IgnoreNotifications ? NotificationState.Hide : NotificationState.Show);
		CheckList.Add(NotificationCode.PowerOutage, NotificationState.Show);
		CheckList.Add(NotificationCode.AutoScanIsNotRunning, NotificationState.Show);
		CheckList.Add(NotificationCode.IsEgePpeNotAutomaticScan, NotificationState.Hide);
		CheckList.Add(NotificationCode.ExceedingBlanksProtocol,
			Auditory.IgnoreNotifications ? NotificationState.Hide : NotificationState.Show);
		CheckList.Add(NotificationCode.IsFilledWrongData, NotificationState.Show);
		CheckList.Add(NotificationCode.IsFilledEmptyParticipants, NotificationState.Hide);
		CheckList.Add(NotificationCode.IncorrectEndTime, NotificationState.Hide);
		CheckList.Add(NotificationCode.IncorrectValuesInTheProtocol, NotificationState.Hide);
		CheckList.Add(NotificationCode.MoreThenOneMain, NotificationState.Hide);
		CheckList.Add(NotificationCode.ExamMismatchExpert, NotificationState.Show);
		CheckList.Add(NotificationCode.IncompleteNumberCertificate, NotificationState.Hide);
		CheckList.Add(NotificationCode.WorkAssignmentNotCompleted, NotificationState.Hide);
		return this;
	}
}
