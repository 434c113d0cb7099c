/*
 * Builds the voice-exam checklist only; report items come from the inherited BuildReport. Codes
 * are added in one chain with fixed states. BlankSetIncomplete and Other drop to NoAction when the
 * auditorium sets IgnoreNotifications and otherwise use ScanningFinish, while FillingError,
 * NotTranscribed, OtherGexamCode, BlankGeometryError and NotRecognize are always NoAction. The
 * method returns the same builder so calls can be chained.
 */
using Scan.Domain.Notifications;
using Scan.Domain.Shared.Enums;

namespace Scan.Domain.Ege.NotificationBuilders;

internal class VoiceExamNotificationBuilder : NotificationBuilder
{
    public override NotificationBuilder BuildCheckList()
    {
        CheckList.Add(NotificationCode.UnknownImageType, NotificationState.ScanningFinish)
            .Add(NotificationCode.BlankSetIncomplete,
                Auditory.IgnoreNotifications ? NotificationState.NoAction : NotificationState.ScanningFinish)
            .Add(NotificationCode.BlankOtherAudience, NotificationState.ScanningFinish)
            .Add(NotificationCode.MissingRequierdForm, NotificationState.ScanningFinish)
            .Add(NotificationCode.Other,
                Auditory.IgnoreNotifications ? NotificationState.NoAction : NotificationState.ScanningFinish)
            .Add(NotificationCode.AttendanceRecordScheduleAbsent, NotificationState.ScanningFinish)
            .Add(NotificationCode.FillingError, NotificationState.NoAction)
            .Add(NotificationCode.NotTranscribed, NotificationState.NoAction)
            .Add(NotificationCode.OtherGexamCode, NotificationState.NoAction)
            .Add(NotificationCode.HeadquarterBlank, NotificationState.ScanningFinish)
            .Add(NotificationCode.BlankGeometryError, NotificationState.NoAction)
            .Add(NotificationCode.NotRecognize, NotificationState.NoAction);
        return this;
    }
}
