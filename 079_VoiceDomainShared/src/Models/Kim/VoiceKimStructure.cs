namespace Voice.Domain.Shared.Models.Kim;

/// <summary>
/// Контроллер Структуры КИМа ГВЭ
/// </summary>
public class VoiceKimStructure
{
    /// <summary>
    /// Номер КИМа
    /// </summary>
    public string KimNumber { get; set; }

    /// <summary>
    /// Дата экзамена
    /// </summary>
    public string ExamDate { get; set; }

    /// <summary>
    /// Вариант
    /// </summary>
    public string VariantCode { get; set; }

    /// <summary>
    /// Код предмета
    /// </summary>
    public int SubjectCode { get; set; }

    /// <summary>
    /// Длительность пробного опроса
    /// </summary>
    public int DurationOvz { get; set; }

    public byte[] Pdf { get; set; }

    /// <summary>
    /// Файлы фоновых мелодий
    /// </summary>
    public List<KimAudio> KimAudio { get; set; }

    /// <summary>
    /// Описание заданий КИМа
    /// </summary>
    public List<VoiceTaskStructure> Tasks { get; set; }
}
