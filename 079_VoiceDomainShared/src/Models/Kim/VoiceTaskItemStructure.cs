namespace Voice.Domain.Shared.Models.Kim;

/// <summary>
/// Структура вопросов задания КИМа
/// </summary>
public class VoiceTaskItemStructure : IEquatable<VoiceTaskItemStructure>
{
    public VoiceTaskItemStructure()
    {
        Answers = new();
    }

    /// <summary>
    /// Номер задания КИМа
    /// </summary>
    public int Number { get; set; }

    /// <summary>
    /// Время предоставляемое на подготовку к ответу (в секундах)
    /// </summary>
    public int PreparationDuration { get; set; }

    /// <summary>
    /// Номер страницы
    /// </summary>
    public int PageNumber { get; set; }

    /// <summary>
    /// Название wav файла вопроса с диска
    /// </summary>
    public string WavName { get; set; }

    public List<VoiceAnswerStructure> Answers { get; set; }
    
    public bool Equals(VoiceTaskItemStructure? other)
    {
        return other != null && Number == other.Number;
    }
}
