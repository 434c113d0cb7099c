using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Models.Kim;

namespace Kege.Application.Contracts.Services;

/// <summary>
/// Интерфейс сервиса для работы с демо-заданиями
/// </summary>
public interface IDemoKimService
{
    /// <summary>
    /// Создать демо-распределение
    /// </summary>
    /// <param name="examModuleId">Идентификатор экзамена</param>
    /// <returns>Данные о зарегистрированном КИМе</returns>
    Task<KegeKimInfo> CreateDemoKim(int examModuleId);

    /// <summary>
    /// Удалить демо-распределение
    /// </summary>
    /// <param name="kegeKimId">Идентификатор распределения</param>
    Task DeleteDemoKim(Guid kegeKimId);

    /// <summary>
    /// Получить содержимое файла "КИМ"
    /// </summary>
    /// <param name="kimNumber">Номер КИМа</param>
    /// <param name="isOvz">Кадровое обучение ОВЗ</param>
    /// <returns>Стрим файла</returns>
    Task<KegeFile> GetKimPdf(string kimNumber, bool isOvz);

    /// <summary>
    /// Получить структуру КИМа в формате JSON
    /// </summary>
    /// <param name="kegeKimId">Идентификатор распределения</param>
    /// <returns>Данные по заданиям</returns>
    Task<KegeKimStructure> GetKimStructure(Guid kegeKimId);

    /// <summary>
    /// Скачать вложение к заданию
    /// </summary>
    /// <param name="examModuleId">Идентификатор экзамена</param>
    /// <param name="fileName">Имя файла</param>
    /// <param name="file">Содержимое файла</param>
    /// <param name="fileHash">Хэш файла</param>
    Task DownloadAttachment(int examModuleId, string fileName, string file, string fileHash);

    /// <summary>
    /// Получить все задания, отсортированные по возрастанию порядкового номера, и ответы с прошлых сеансов
    /// </summary>
    /// <param name="kegeKimId">Идентификатор распределения</param>
    Task<List<KegeTaskStructure>> GetTasksByKimId(Guid kegeKimId);

    /// <summary>
    /// Удалить рабочий каталог
    /// </summary>
    /// <param name="examModuleId">Идентификатор экзамена</param>
    Task DeleteWorkingDirectory(int examModuleId);
}
