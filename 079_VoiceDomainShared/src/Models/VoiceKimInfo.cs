namespace Voice.Domain.Shared.Models;

/// <summary>
/// Информация о кимах в системе
/// </summary>
public class VoiceKimInfo
{
    /// <summary>
    /// Регистрационный номер экзаменуемого
    /// </summary>
    public string RegNumber { get; set; }

    /// <summary>
    /// Номер кима
    /// </summary>
    public string KimNumber { get; set; }

    /// <summary>
    /// Номер варианта
    /// </summary>
    public int Variant { get; set; }

    /// <summary>
    /// Имеет ли файлы записей
    /// </summary>
    public bool HasWav { get; set; }
}
