/*
 * Registers the notification checks for a written exam, pairing each code with the state its
 * notification carries. AbsenceAnswerBlanks, ForeignAuditoryBlanks, UnavailableGeometryScan and
 * PackageWithBadFiles switch to Success when Auditory.IgnoreNotifications is true and are Warning
 * otherwise. The other entries use fixed states, and report building is inherited from
 * NotificationBuilder.
 */
namespace Scan.Domain.Dramerix.NotificationBuilders
{
    using Scan.Domain.Notifications;
    using Scan.Domain.Shared.Enums;
    
    internal class WrittenExamNotificationBuilder : NotificationBuilder
    {
        public override NotificationBuilder BuildCheckList()
        {
            // Compared with the voice exam list, this one adds IncompleteWrittenExam and
            // Cross2UnavailableQrScan and has no AbsenceAudioFiles entry.
            base.CheckList.Add(NotificationCode.IncompleteWrittenExam     , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.MismatchBlanks            , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.AbsenceAnswerBlanks       , Auditory.IgnoreNotifications ? NotificationState.Success : NotificationState.Warning);
            base.CheckList.Add(NotificationCode.PackageOfPatterns         , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.OuterFormBlanks           , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.ForeignAuditoryBlanks     , Auditory.IgnoreNotifications ? NotificationState.Success : NotificationState.Warning);
            base.CheckList.Add(NotificationCode.SupplementalUnknown       , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.PackageWithoutCertificate , NotificationState.Success);
            base.CheckList.Add(NotificationCode.DuplicateBlanks           , NotificationState.Success);
            base.CheckList.Add(NotificationCode.UnAvailableAVKScan        , NotificationState.Success);
            // Like PackageWithoutCertificate, DuplicateBlanks and UnAvailableAVKScan above it,
            // this entry is fixed at Success regardless of IgnoreNotifications.
            base.CheckList.Add(NotificationCode.Cross2UnavailableQrScan   , NotificationState.Success);
            base.CheckList.Add(NotificationCode.HeadOfPpeBlankFound       , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.UnavailableGeometryScan   , Auditory.IgnoreNotifications ? NotificationState.Success : NotificationState.Warning);
            base.CheckList.Add(NotificationCode.PackageWithBadFiles       , Auditory.IgnoreNotifications ? NotificationState.Success : NotificationState.Warning);
            return this;
        }
    }
}
