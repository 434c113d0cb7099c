/*
 * Saves an exam module's protocols, tech-ready act, notification report and journal to a path, and
 * prints three of the protocols directly. The Protocol1501 methods also take an EndExamReason, and
 * the notification report takes NotificationList groups as built by INotificationService.
 */
using Scan.Application.Contracts.Models;
using Shared.Application.Contracts.Enums;

namespace Scan.Application.Contracts.Services;

public interface IReportService
{
    Task SaveProtocol0102Async(int examModuleId, string path);
    Task SaveTechReadyActAsync(int examModuleId, string path);
    Task SaveProtocol15Async(int examModuleId, string path);
    Task SaveNotificationReportAsync(int examModuleId, List<NotificationList> notifications, string path);
    Task SaveProtocol1501Async(int examModuleId, EndExamReason endExamReason, string path);

    Task SaveJournalAsync(int examModuleId, string path);

    Task PrintProtocol0102Async(int examModuleId);
    Task PrintProtocol15Async(int examModuleId);
    Task PrintProtocol1501Async(int examModuleId, EndExamReason endExamReason);

    /// <summary>
    /// Reports whether printing is available, so callers can check it before using the Print
    /// methods.
    /// </summary>
    Task<bool> CanPrintAsync();
}
