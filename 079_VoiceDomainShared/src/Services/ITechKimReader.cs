using Voice.Domain.Shared.Models.Kim;

namespace Voice.Domain.Shared.Services;

/// <summary>
/// Читатель кимов в папке
/// </summary>
public interface ITechKimReader
{
    /// <summary>
    /// Считывание tech кима в структуру
    /// </summary>
    /// <param name="examModuleId">Идентификтор модуля, в котором ведется голосовая запись</param>
    /// <returns>Класс-контроллер структуры кима</returns>
    VoiceKimStructure ReadKim(int examModuleId);
}
