using Shared.Application.Contracts.Enums;

namespace Scan.Application.Contracts.Services;

public interface IReportService
{
    /// <summary>
    /// Сохранение файла протокола ППЭ-01-02 (установки в хранилище)
    /// </summary>
    /// <param name="examModuleId">Идентификатор модуля экзамена</param>
    /// <param name="path">Путь к папке куда сохранять файл</param>
    Task SaveProtocol0102Async(int examModuleId, string path);

    /// <summary>
    /// Сохранение файла акта о готовности ТО (установки в хранилище)
    /// </summary>
    /// <param name="examModuleId">Идентификатор модуля экзамена</param>
    /// <param name="path">Путь к папке куда сохранять файл</param>
    Task SaveTechReadyActAsync(int examModuleId, string path);

    /// <summary>
    /// Сохранение файла протокола ППЭ-15 (установки в хранилище)
    /// </summary>
    /// <param name="examModuleId">Идентификатор модуля экзамена</param>
    /// <param name="path">Путь к папке куда сохранять файл</param>
    Task SaveProtocol15Async(int examModuleId, string path);

    /// <summary>
    /// Сохранение файла отчета об ошибках и нарушениях
    /// </summary>
    /// <param name="examModuleId">Идентификатор модуля экзамена</param>
    /// <param name="path">Путь к папке куда сохранять файл</param>
    Task SaveNotificationReportAsync(int examModuleId, List<Models.NotificationList> notifications, string path);

    /// <summary>
    /// Сохранение файла протокола ППЭ-15-01 (установки в хранилище)
    /// </summary>
    /// <param name="examModuleId">Идентификатор модуля экзамена</param>
    /// <param name="endExamReason">Причина досрочного завершения экзамена в ППЭ </param>
    /// <param name="path">Путь к папке куда сохранять файл</param>
    Task SaveProtocol1501Async(int examModuleId, EndExamReason endExamReason, string path);

    /// <summary>
    /// Сохранение файла журнала сканирования
    /// </summary>
    /// <param name="examModuleId">Идентификатор модуля экзамена</param>
    /// <param name="path">Путь к папке куда сохранять файл</param>
    Task SaveJournalAsync(int examModuleId, string path);

    /// <summary>
    /// Печать протокола ППЭ-01-02
    /// </summary>
    /// <param name="examModuleId">Идентификатор модуля экзамена</param>
    Task PrintProtocol0102Async(int examModuleId);

    /// <summary>
    /// Печать протокола ППЭ-15
    /// </summary>
    /// <param name="examModuleId">Идентификатор модуля экзамена</param>
    Task PrintProtocol15Async(int examModuleId);

    /// <summary>
    /// Печать протокола ППЭ-15-01
    /// </summary>
    /// <param name="examModuleId">Идентификатор модуля экзамена</param>
    /// <param name="endExamReason">Причина досрочного завершения экзамена в ППЭ </param>
    Task PrintProtocol1501Async(int examModuleId, EndExamReason endExamReason);

    /// <summary>
    /// Возможность печати ППЭ-01-02 и ППЭ-15
    /// </summary>
    Task<bool> CanPrintAsync();
}
