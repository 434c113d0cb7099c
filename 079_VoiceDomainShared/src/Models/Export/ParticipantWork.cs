namespace Voice.Domain.Shared.Models.Export;

/// <summary>
/// Информация о работе участника
/// </summary>
public class ParticipantWork
{
    public ParticipantWork()
    {
        Answers = new();
    }

    /// <summary>
    /// Регистрационный номер участника
    /// </summary>
    public string BrNumber { get; set; }

    /// <summary>
    /// Номер кима
    /// </summary>
    public string KimNumber { get; set; }

    /// <summary>
    /// Количество записей
    /// </summary>
    public int RecordCount { get; set; }

    /// <summary>
    /// Признак сохранения участника
    /// </summary>
    public bool IsSaved { get; set; }

    /// <summary>
    /// Дата и время сохранения участника
    /// </summary>
    public DateTime? SaveDateTime { get; set; }

    /// <summary>
    /// Дата и время выдачи кима участнику
    /// </summary>
    public DateTime CreateDateTime { get; set; }

    /// <summary>
    /// Дата и время начала выполнения заданий
    /// </summary>
    public DateTime? BeginExamDateTime { get; set; }

    /// <summary>
    /// Дата и время окончания выполнения заданий
    /// </summary>
    public DateTime? EndExamDateTime { get; set; }

    /// <summary>
    /// Название устройства ввода аудио
    /// </summary>
    public string AudioInputDeviceName { get; set; }

    /// <summary>
    /// Номер мелодии
    /// </summary>
    public int BgMelodyNo { get; set; }

    /// <summary>
    /// Громкость фоновой мелодии
    /// </summary>
    public float BgMelodyVolume { get; set; }

    /// <summary>
    /// Громкость вывода вопросов
    /// </summary>
    public float SpeakerVolume { get; set; }

    /// <summary>
    /// Записи ответов
    /// </summary>
    public List<Answer> Answers { get; set; }
}
