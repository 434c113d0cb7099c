/*
 * Registers the notification checks for a staff scan, pairing each code with the state its
 * notification carries. SupplementalUnknown and UnknownBlank are warnings, and the other five
 * codes carry Success.
 */
namespace Scan.Domain.Dramerix.NotificationBuilders
{
    using Scan.Domain.Notifications;
    using Scan.Domain.Shared.Enums;
    
    public class StaffNotificationBuilder : NotificationBuilder
    {
        /// <summary>
        /// BuildReport is not overridden here, so the base class version applies. Returning this
        /// lets callers chain calls on the builder.
        /// </summary>
        public override NotificationBuilder BuildCheckList()
        {
            base.CheckList.Add(NotificationCode.FileParsingError          , NotificationState.Success);
            base.CheckList.Add(NotificationCode.MultipageBlankNotFound    , NotificationState.Success);
            base.CheckList.Add(NotificationCode.OuterFormBlanks           , NotificationState.Success);
            base.CheckList.Add(NotificationCode.SupplementalUnknown       , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.UnknownBlank              , NotificationState.Warning);
            base.CheckList.Add(NotificationCode.UnavailableGeometryScan   , NotificationState.Success);
            base.CheckList.Add(NotificationCode.PackageWithBadFiles       , NotificationState.Success);
            return this;
        }
    }
}
