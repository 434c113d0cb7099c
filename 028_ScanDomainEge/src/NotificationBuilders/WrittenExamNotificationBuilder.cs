/*
 * Builds the written-exam checklist, leaving report generation to the inherited BuildReport. It
 * matches the voice-exam list except that ZeroCount is added first and NotScanned is added with
 * NoAction. As there, IgnoreNotifications switches BlankSetIncomplete and Other from
 * ScanningFinish to NoAction, and the method returns the same builder for chaining.
 */
using Scan.Domain.Notifications;
using Scan.Domain.Shared.Enums;

namespace Scan.Domain.Ege.NotificationBuilders;

internal class WrittenExamNotificationBuilder : NotificationBuilder
{
    public override NotificationBuilder BuildCheckList()
    {
        // The IgnoreNotifications choices are made when each Add runs, so a later change to that
        // flag does not affect entries already added.
        CheckList
            .Add(NotificationCode.ZeroCount, NotificationState.ScanningFinish)
            .Add(NotificationCode.UnknownImageType, NotificationState.ScanningFinish)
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
            .Add(NotificationCode.NotScanned, NotificationState.NoAction)
            .Add(NotificationCode.HeadquarterBlank, NotificationState.ScanningFinish)
            .Add(NotificationCode.BlankGeometryError, NotificationState.NoAction)
            .Add(NotificationCode.NotRecognize, NotificationState.NoAction);
        return this;
    }
}
