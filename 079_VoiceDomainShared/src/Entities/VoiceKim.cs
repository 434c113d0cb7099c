using ExamManagement.Domain.Shared.Entities;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Voice.Domain.Shared.Entities;

/// <summary>
/// КИМ ГВЭ
/// </summary>
public class VoiceKim
{
    public VoiceKim()
    {
        VoiceRecords = new HashSet<VoiceRecord>();
    }

    /// <summary>
    /// Идентификатор КИМа
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }

    /// <summary>
    /// Идентификатор модуля
    /// </summary>
    public int ExamModuleId { get; set; }

    /// <summary>
    /// Регистрационный номер
    /// </summary>
    public string BrNumber { get; set; }

    /// <summary>
    /// Номер КИМа
    /// </summary>
    public string KimNumber { get; set; }

    /// <summary>
    /// Номер варианта
    /// </summary>
    public int VariantNumber { get; set; }

    /// <summary>
    /// Громкость динамика
    /// </summary>
    public float SpeakerVolume { get; set; }

    /// <summary>
    /// Громкость фоновой мелодии
    /// </summary>
    public float BackgroundMelodyVolume { get; set; }

    /// <summary>
    /// Имя файла с фоновой мелодией
    /// </summary>
    public string BackgroundMelodyFileName { get; set; }

    /// <summary>
    /// Название устройства ввода звука
    /// </summary>
    public string AudioInDeviceName { get; set; }

    /// <summary>
    /// Дата выдачи КИМа
    /// </summary>
    public DateTime CreateDateTime { get; set; }

    /// <summary>
    /// Дата и время начала выполнения работы
    /// </summary>
    public DateTime? BeginExamDateTime { get; set; }

    /// <summary>
    /// Дата и время окончания выполнения работы
    /// </summary>
    public DateTime? EndExamDateTime { get; set; }

    /// <summary>
    /// Дата и время сохранения записей голосовых ответов
    /// </summary>
    public DateTime? SaveDateTime { get; set; }

    [ForeignKey(nameof(ExamModuleId))]
    public ExamModule ExamModule { get; set; }

    /// <summary>
    /// Записи ответов КИМа
    /// </summary>
    public ICollection<VoiceRecord> VoiceRecords { get; set; }
}
