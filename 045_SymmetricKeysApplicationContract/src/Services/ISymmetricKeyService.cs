using System.Collections.Generic;
using System.Threading.Tasks;
using Kim.Crypto.Infrastructure.KeyExchangeItems.KeyExchangeEntities;
using SymmetricKeys.Application.Contracts.Models;

namespace SymmetricKeys.Application.Contracts.Services;

/// <summary>
/// Сервис по работе с симметричными ключами
/// </summary>
public interface ISymmetricKeyService
{
    /// <summary>
    /// Получает симметричный ключ из БД по идентификатору аудимодуля
    /// </summary>
    /// <param name="examModuleId">Идентификатор аудиомодуля</param>
    Task<SymmetricKey?> GetSymmetricKeyAsync(int examModuleId);

    /// <summary>
    /// Является ли ключ активированным
    /// </summary>
    bool IsKeyActivated(int examModuleId);
    
    /// <summary>
    /// Получает информацию о симметричном ключе
    /// </summary>
    /// <param name="examModuleId">Идентификатор аудиомодуля</param>
    Task<SymmetricKeyLoadResult?> GetSymmetricKeyInfoAsync(int examModuleId);

    /// <summary>
    /// Валидирует сохраненный ключ при инициализации модуля
    /// </summary>
    /// <param name="examModuleId">Идентификатор аудиомодуля</param>
    Task<SymmetricKeyLoadResult?> ValidateStoredKeyAsync(int examModuleId);

    /// <summary>
    /// Сохраняет симметричный ключ в БД
    /// </summary>
    /// <param name="examModuleId">Идентификатор аудиомодуля</param>
    /// <param name="fileName">Имя файла</param>
    Task<SymmetricKeyLoadResult?> SaveSymmetricKeyAsync(int examModuleId, string fileName);

    /// <summary>
    /// Удаляет симметричный ключ из БД и памяти
    /// </summary>
    /// <param name="examModuleId">Идентификатор аудиомодуля</param>
    Task DeleteSymmetricKeyAsync(int examModuleId);

    /// <summary>
    /// Удаляет все симметричные ключи из памяти и БД
    /// </summary>
    Task DeleteAllSymmetricKeysAsync();
    
    /// <summary>
    /// Получает кошельки симметричного ключа
    /// </summary>
    Task<KeyExchange[]?> GetKeyExchangesAsync(int symmetricKeyId);
    
    /// <summary>
    /// Деактивация ключа
    /// </summary>
    /// <param name="examModuleId">Идентификатор аудиомодуля</param>
    void DeactivateKey(int examModuleId);
    
    /// <summary>
    /// Активация ключа
    /// </summary>
    /// <param name="examModuleId">Идентификатор аудиомодуля</param>
    Task ActivateKeyAsync(int examModuleId);
    
    /// <summary>
    /// Получение КИМов
    /// </summary>
    /// <param name="symmetricKeyId">Идентификатор ключа</param>
    Task<List<string>> GetKimNumbersAsync(int symmetricKeyId);
    
    /// <summary>
    /// Получить список аудиторий по коду предмета
    /// </summary>
    /// <param name="symmetricKeyId">Идентификатор ключа</param>
    /// <param name="subjectCode">Код предмета</param>
    Task<List<SymmetricKeyAuditorium>> GetKeyAuditoriumsAsync(int symmetricKeyId, int subjectCode);

    /// <summary>
    /// Получить список всех аудиторий
    /// </summary>
    /// <param name="examModuleId">Идентификатор аудиомодуля</param>
    Task<List<SymmetricKeyAuditorium>> GetKeyAuditoriumsAsync(int examModuleId);

    /// <summary>
    /// Поиск аудитории в ключе по коду
    /// </summary>
    /// <param name="examModuleId">Идентификатор аудиомодуля</param>
    /// <param name="auditoriumCode">Код аудитории</param>
    Task<SymmetricKeyAuditorium?> FindAuditoriumInKeyAsync(int examModuleId, int auditoriumCode);

    /// <summary>
    /// Есть ли вообще ключ в БД?
    /// </summary>
    Task<bool?> HasKeyAsync();

    /// <summary>
    /// Проверка свободных номеров
    /// </summary>
    /// <param name="examModuleId">Идентификатор аудиомодуля</param>
    Task<bool> HasFreeNumbers(int examModuleId);

}
