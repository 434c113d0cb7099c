using Voice.Domain.Shared.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Voice.Domain.Shared.Entities;

/// <summary>
/// Запись ответа
/// </summary>
public class VoiceRecord
{
    /// <summary>
    /// Идентификатор записи
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public Guid Id { get; set; }

    /// <summary>
    /// Идентификатор KIM
    /// </summary>
    public int VoiceKimId { get; set; }

    /// <summary>
    /// Класс КИМа
    /// </summary>
    [ForeignKey(nameof(VoiceKimId))]
    public VoiceKim VoiceKim { get; set; }

    /// <summary>
    /// Номер задания
    /// </summary>
    public int TaskNumber { get; set; }

    /// <summary>
    /// Тип записи
    /// </summary>
    public RecordType RecordType { get; set; }

    /// <summary>
    /// Номер фото
    /// </summary>
    public int PhotoNumber { get; set; }

    /// <summary>
    /// Дата и время начала выполнения задания
    /// </summary>
    public DateTime StartTime { get; set; }

    /// <summary>
    /// Дата и время окончания выполнения задания
    /// </summary>
    public DateTime EndTime { get; set; }

    /// <summary>
    /// Дата и время создания записи
    /// </summary>
    public DateTime CreateDate { get; set; }


    public virtual ICollection<VoiceFile> Files { get; set; }
        = new HashSet<VoiceFile>();
}
