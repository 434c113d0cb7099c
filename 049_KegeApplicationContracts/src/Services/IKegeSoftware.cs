using Kege.Application.Contracts.Models.Software;

namespace Kege.Application.Contracts.Services;

public interface IKegeSoftware
{
    /// <summary>
    /// Получить список уже зарегистрированного пользователем ПО
    /// </summary>
    /// <returns>Список перечислений RegisteredSoftware</returns>
    Task<RegisteredSoftwareDto> GetRegisteredSoftware();

    SoftwareSettings GetSoftwareSettings();

    /// <summary>
    /// Получить список ПО из файла
    /// </summary>
    /// <returns>Список ПО из файла</returns>
    List<RegisteredSoftware> GetSoftwareListFromFile(string filePath);

    /// <summary>
    /// Сохранить установленное ПО
    /// </summary>
    Task SaveRegisteredSoftware(List<RegisteredSoftware> software);
}
