namespace Scan.Domain.Shared.Enums
{
    /// <summary>
    /// Статусы для сообщений на главной форме
    /// </summary>
    public enum NotificationState
    {
        Error = 1,
        Warning = 2
    }

}
