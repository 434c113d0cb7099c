using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Models.Kim;
using Kege.Domain.Shared.Models;

namespace Kege.Application.Contracts.Services;

/// <summary>
/// Интерфейс для работы с КИМом
/// </summary>
public interface IKegeKimService
{
    /// <summary>
    /// Загружен ли КИМ
    /// </summary>
    /// <param name="examModuleId">Собственный идентификатор экзамена</param>
    /// <returns>Признак того, что КИМ загружен</returns>
    bool IsKimLoaded(int examModuleId);

    /// <summary>
    /// Загрузить пакет заданий из интернета
    /// </summary>
    /// <param name="examModuleId">Собственный идентификатор экзамена</param>
    Task LoadInternetPackageAsync(int examModuleId);

    /// <summary>
    /// Очистить информацию о загрузке заданий
    /// </summary>
    /// <param name="examModuleId">Собственный идентификатор экзамена</param>
    Task DeleteNotStartedAttemptsAsync(int examModuleId);

    /// <summary>
    /// Удалить пакет заданий
    /// </summary>
    /// <param name="examModuleId">Собственный идентификатор экзамена</param>
    void UnloadInternetPackage(int examModuleId);

    /// <summary>
    /// Найти распределение по регистрационному номеру
    /// </summary>
    /// <param name="examModuleId">Собственный идентификатор экзамена</param>
    /// <param name="regNumber">Регистрационный номер участника</param>
    /// <returns>Распределение КИМов</returns>
    ///  <exception cref="NotFoundException"> Если распределение не было найдено </exception>
    Task<KegeKimInfo?> FindKimAsync(int examModuleId, string regNumber);

    /// <summary>
    /// Получить информацию по КИМу из xml-файла PackageR
    /// </summary>
    /// <param name="examModuleId">Собственный идентификатор экзамена</param>
    /// <param name="kimNumber">Номер КИМа</param>
    /// <returns>Информация по КИМу</returns>
    KegeKimStructure ReadKimStructure(int examModuleId, string kimNumber);

    /// <summary>
    /// Получить содержимое файла "КИМ"
    /// </summary>
    /// <param name="examModuleId">Собственный идентификатор экзамена</param>
    /// <param name="kimNumber">Номер КИМа</param>
    /// <param name="isOvz">Кадровое обучение ОВЗ</param>
    /// <returns>Стрим файла</returns>
    KegeFile? GetKimPdf(int examModuleId, string kimNumber, bool isOvz);

    /// <summary>
    /// Получить структуру КИМа в формате JSON
    /// </summary>
    /// <param name="kegeKimId">Идентификатор распределения</param>
    /// <returns>Данные по заданиям</returns>
    Task<KegeKimStructure> GetKimStructure(Guid kegeKimId);

    /// <summary>
    /// Удалить ответ к заданию
    /// </summary>
    /// <param name="taskId">Идентификатор задания</param>
    Task DeleteAnswersByTaskId(Guid taskId);

    /// <summary>
    /// Сохранить ответ к заданию
    /// </summary>
    /// <param name="taskId">Идентификатор задания</param>
    /// <param name="answers">Ответы</param>
    Task SaveTaskAnswer(Guid taskId, List<KegeAnswerValue> answers);

    /// <summary>
    /// Получить все задания, отсортированные по возрастанию порядкового номера, и ответы с прошлых сеансов
    /// </summary>
    /// <param name="kegeKimId">Идентификатор распределения</param>
    Task<List<KegeTaskStructure>>? GetTasksByKimId(Guid kegeKimId);

    /// <summary>
    /// Скачать вложение к заданию
    /// </summary>
    /// <param name="examModuleId">Идентификатор экзамена</param>
    /// <param name="kimNumber">Номер КИМа</param>
    /// <param name="file">Содержимое файла</param>
    /// <param name="fileName">Имя файла</param>
    /// <param name="fileHash">Хэш файла</param>
    Task DownloadAttachment(int examModuleId, string kimNumber, string file, string fileName, string fileHash);

    /// <summary>
    /// Создать рабочий каталог
    /// </summary>
    /// <param name="examModuleId">Идентификатор экзамена</param>
    /// <param name="kimNumber">Номер КИМа</param>
    Task CreateWorkingDirectory(int examModuleId, string kimNumber);

    /// <summary>
    /// Получить контрольную сумму ответа
    /// </summary>
    /// <param name="kegeKimId">Идентификатор распределения</param>
    Task<HashResponse> GetAnswersHash(Guid kegeKimId);

    /// <summary>
    /// Установить дату согласия участника
    /// </summary>
    /// <param name="kegeKimId">Идентификатор распределения</param>
    /// <param name="isAgreed">Согласие участника</param>
    Task<KegeKimInfo?> SetConfirmationDate(Guid kegeKimId, bool isAgreed);

    /// <summary>
    /// Получение формы протокола в формате pdf о завершении выполнения работы
    /// </summary>
    /// <param name="kegeKimId">Идентификатор распределения</param>
    Task<KegeFile?> GetProtocolPdf(Guid kegeKimId);

    /// <summary>
    /// Сброс выполнения экзамена по уникальному номеру бланка
    /// </summary>
    /// <param name="examModuleId">Собственный идентификатор экзамена</param>
    /// <param name="regNumber">Регистрационный номер участника</param>
    Task ResetExam(int examModuleId, string regNumber);

    /// <summary>
    /// Удалить сведения, связанные с экзаменом КЕГЭ
    /// </summary>
    /// <param name="examModuleId">Идентификатор экзамена</param>
    Task ClearKegeExamData(int examModuleId);

    /// <summary>
    /// Установить дату и время начала выполнения
    /// </summary>
    /// <param name="kegeKimId">Идентификатор распределения</param>
    Task SetKimStartDate(Guid kegeKimId);

    /// <summary>
    /// Установить дату и время завершения выполнения
    /// </summary>
    /// <param name="kegeKimId">Идентификатор распределения</param>
    Task SetKimFinishDate(Guid kegeKimId);

    /// <summary>
    /// Получить информацию о последнем зарегестрированном КИМ в рамках текущего сеанса
    /// </summary>
    /// <param name="examModuleId">Идентификатор экзамена</param>
    /// <returns>Информация о распределении</returns>
    Task<KegeKimInfo?> GetLatestKim(int examModuleId);
}
