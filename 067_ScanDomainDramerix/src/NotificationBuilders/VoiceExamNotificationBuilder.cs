/*
 * Registers the notification checks for a voice exam, pairing each code with the state its
 * notification carries. Four entries follow Auditory.IgnoreNotifications: AbsenceAnswerBlanks,
 * ForeignAuditoryBlanks, UnavailableGeometryScan and PackageWithBadFiles get Success when it is
 * true and Warning otherwise. The remaining entries use fixed states, and report building is
 * inherited from NotificationBuilder.
 */
namespace Scan.Domain.Dramerix.NotificationBuilders
{
    using Scan.Domain.Notifications;
    using Scan.Domain.Shared.Enums;
    
    internal class VoiceExamNotificationBuilder : NotificationBuilder
    {
        public override NotificationBuilder BuildCheckList()
        {
            base.CheckList.Add(NotificationCode.MismatchBlanks            , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.AbsenceAnswerBlanks       , Auditory.IgnoreNotifications ? NotificationState.Success : NotificationState.Warning);
            base.CheckList.Add(NotificationCode.PackageOfPatterns         , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.OuterFormBlanks           , NotificationState.Warning);
            // AbsenceAudioFiles, PackageWithoutCertificate, DuplicateBlanks and UnAvailableAVKScan
            // carry Success whatever IgnoreNotifications is.
            base.CheckList.Add(NotificationCode.AbsenceAudioFiles         , NotificationState.Success);
            base.CheckList.Add(NotificationCode.ForeignAuditoryBlanks     , Auditory.IgnoreNotifications ? NotificationState.Success : NotificationState.Warning);
            base.CheckList.Add(NotificationCode.SupplementalUnknown       , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.PackageWithoutCertificate , NotificationState.Success);
            base.CheckList.Add(NotificationCode.DuplicateBlanks           , NotificationState.Success);
            base.CheckList.Add(NotificationCode.UnAvailableAVKScan        , NotificationState.Success);
            base.CheckList.Add(NotificationCode.HeadOfPpeBlankFound       , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.UnavailableGeometryScan   , Auditory.IgnoreNotifications ? NotificationState.Success : NotificationState.Warning);
            base.CheckList.Add(NotificationCode.PackageWithBadFiles       , Auditory.IgnoreNotifications ? NotificationState.Success : NotificationState.Warning);
            return this;
        }
    }
}
