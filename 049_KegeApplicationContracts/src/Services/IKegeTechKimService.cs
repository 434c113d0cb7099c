using Kege.Application.Contracts.Models;

namespace Kege.Application.Contracts.Services;

/// <summary>
/// Интерфейс для работы с техническими КИМами
/// </summary>
public interface IKegeTechKimService
{
    /// <summary>
    /// Получить технический КИМ
    /// </summary>
    /// <param name="examModuleId">Идентификатор экзамена</param>
    Task<KegeTechKim> GetAsync(int examModuleId);

    /// <summary>
    /// Сохранить настройки технического КИМа
    /// </summary>
    /// <param name="voiceTechKim">Технический КИМ</param>
    Task<KegeTechKim> SaveAsync(KegeTechKim voiceTechKim);
}
