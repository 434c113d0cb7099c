/*
 * Fills the notification check list for staff scanning with fixed states: only
 * WaitingForConfirmation is shown, the five other listed codes are hidden, and the builder is
 * returned for chaining.
 */
using Scan.Domain.Notifications;
using Scan.Domain.Shared.Enums;

namespace Scan.Domain.Oge.NotificationBuilders;

public class StaffNotificationBuilder : NotificationBuilder
{
	public override NotificationBuilder BuildCheckList()
	{
		CheckList.Add(NotificationCode.WaitingForConfirmation, NotificationState.Show);
		CheckList.Add(NotificationCode.NonOperationalScanner, NotificationState.Hide);
		CheckList.Add(NotificationCode.WaitingForInput, NotificationState.Hide);
		CheckList.Add(NotificationCode.AutoScanIsNotRunning, NotificationState.Hide);
		CheckList.Add(NotificationCode.IsEgePpeNotAutomaticScan, NotificationState.Hide);
		CheckList.Add(NotificationCode.IsFilledWrongData, NotificationState.Hide);
		return this;
	}
}
