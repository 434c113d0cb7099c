using Kege.Application.Contracts.Models.Export.CoverDocs;
using Shared.Application.Contracts.Enums;

namespace Kege.Application.Contracts.Services;

/// <summary>
/// Интерфейс сервиса для работы с отчетами
/// </summary>
public interface IReportService
{
    /// <summary>
    /// Сохранить заполненную форму «Акт о готовности технических средств»
    /// </summary>
    /// <param name="examModuleId">Собственный идентификатор экзамена</param>
    /// <param name="path">Путь к месту назначения</param>
    Task SaveTechReadyActAsync(int examModuleId, string path);

    /// <summary>
    /// Сохранить заполненный протокол 01-03
    /// </summary>
    /// <param name="examModuleId">Собственный идентификатор экзамена</param>
    /// <param name="path">Путь к месту назначения</param>
    Task SaveProtocol0103Async(int examModuleId, string path);

    /// <summary>
    /// Распечатать заполненный протокол 01-03
    /// </summary>
    /// <param name="examModuleId">Собственный идентификатор экзамена</param>
    Task PrintProtocol0103Async(int examModuleId);

    /// <summary>
    /// Сохранить заполненный журнал
    /// </summary>
    /// <param name="examModuleId">Собственный идентификатор экзамена</param>
    /// <param name="path">Путь к месту назначения</param>
    /// <param name="finishType">Тип экзамена (0 - начало, 1 - окончание)</param>
    Task SaveJournalAsync(int examModuleId, string path, int finishType);

    /// <summary>
    /// Сохранить заполненный протокол о досрочном завершении экзамена
    /// </summary>
    /// <param name="examModuleId">Собственный идентификатор экзамена</param>
    /// <param name="endExamReason">Причина завершения экзамена</param>
    /// <param name="path">Путь к месту назначения</param>
    Task SaveEndExamProtocolAsync(int examModuleId, EndExamReason endExamReason, string path);
    
    /// <summary>
    /// Распечатать заполненный протокол о досрочном завершении экзамена
    /// </summary>
    /// <param name="examModuleId">Собственный идентификатор экзамена</param>
    /// <param name="endExamReason">Причина завершения экзамена</param>
    Task PrintEndExamProtocolAsync(int examModuleId, EndExamReason endExamReason);

    /// <summary>
    /// Сформировать сопроводительные документы
    /// </summary>
    /// <param name="kegePackages">Выгрузки</param>
    /// <returns>Сформированные сопроводительные документы</returns>
    byte[] GenerateKegeCoverDocument(Dictionary<string, KegePackage> kegePackages);
}
