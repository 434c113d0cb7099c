namespace Scan.Domain.Shared.Enums
{
    /// <summary>
    /// Статусы для сообщений на главной форме
    /// </summary>
    public enum NotificationState
    {
        Error = 1,
        Warning = 2,
        ErrorStop,
        // the state the export check reads: the builders mark an export-blocking item ErrorStop
        New = ErrorStop,

        // states that only the check lists of each exam version name
        Disable, ScanningFinish, NoAction
    }

}
