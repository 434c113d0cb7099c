namespace Voice.Domain.Shared.Models.Kim;

/// <summary>
/// Структура ответа
/// </summary>
public class VoiceAnswerStructure
{
    /// <summary>
    /// Номер ответа, порядок проведения опроса
    /// </summary>
    public int Number { get; set; }

    /// <summary>
    /// Время выполнения ответа (в секундах)
    /// </summary>
    public int AnswerDuration { get; set; }

    /// <summary>
    /// Номер страницы
    /// </summary>
    public int PageNumber { get; set; }

    /// <summary>
    /// Последний ли элемент
    /// </summary>
    public bool IsLast { get; set; }

    /// <summary>
    /// Название wav файла записи ответа
    /// </summary>
    public string WavName { get; set; }
}
