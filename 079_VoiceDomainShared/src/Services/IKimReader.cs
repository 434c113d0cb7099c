using FullPackage.Domain.Shared.Models;
using Voice.Domain.Shared.Models;
using Voice.Domain.Shared.Models.Kim;

namespace Voice.Domain.Shared.Services;

/// <summary>
/// Читатель кимов в папке
/// </summary>
public interface IKimReader
{
    /// <summary>
    /// Загружает киммы из папки в указанном для предмета модуле
    /// </summary>
    /// <param name="kimPackages">Киммы для загрузки в память</param>
    /// <param name="systemIdentity">Идентификатор системы</param>
    /// <param name="examModuleId">Идентификатор модуля</param>
    public void LoadKimsToMemory(IEnumerable<KimPackage> kimPackages, int systemIdentity, int examModuleId);
    
    /// <summary>
    /// Очищает память
    /// </summary>
    void ClearKimsFromMemory(int examModuleId);

    /// <summary>
    /// Загружены ли киммы из папки в память
    /// </summary>
    /// <returns>true - загружены, false - не загружены</returns>
    bool IsKimLoaded(int examModuleId);

    /// <summary>
    /// Считывание кима в структуру
    /// </summary>
    /// <param name="examModuleId">Идентификтор модуля, в котором ведется голосовая запись</param>
    /// <param name="kimNumber">Номер кима для поиска</param>
    /// <returns>Класс-контроллер структуры кима</returns>
    VoiceKimStructure ReadKim(int examModuleId, string kimNumber);
    
    /// <summary>
    /// Ищет кимы по регистрационному номеру
    /// </summary>
    /// <param name="examModuleId">Идентификтор модуля, в котором ведется голосовая запись</param>
    /// <param name="brNumber">Регистрационный номер</param>
    /// <returns>Киммы, найденные по регистрационному номеру</returns>
    VoiceKimInfo FindKim(int examModuleId, string brNumber);
}
