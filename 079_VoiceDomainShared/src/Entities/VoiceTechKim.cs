using ExamManagement.Domain.Shared.Entities;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Voice.Domain.Shared.Entities;

public class VoiceTechKim
{ 
    /// <summary>
    /// Идентификатор модуля
    /// </summary>
    [Key]
    [ForeignKey(nameof(ExamModule))]
    public int Id { get; set; }

    /// <summary>
    /// Модуль
    /// </summary>
    public ExamModule ExamModule { get; set; }

    /// <summary>
    /// Оценка 1 
    /// </summary>
    public string QualityDisplay { get; set; }

    /// <summary>
    /// Оценка 2 
    /// </summary>
    public string QualityMelody { get; set; }

    /// <summary>
    /// Оценка 3
    /// </summary>
    public string QualitySpeak { get; set; }

    /// <summary>
    /// Оценка 4
    /// </summary>
    public string Noise { get; set; }

    /// <summary>
    /// Оценка 5
    /// </summary>
    public string Interop { get; set; }

    /// <summary>
    /// Оценка 6
    /// </summary>
    public string Volume { get; set; }

    /// <summary>
    /// Оценка 7
    /// </summary>
    public string BackgroundMelody { get; set; }

    /// <summary>
    /// Дата и время обновления записи
    /// </summary>
    public DateTime UpdateDateTime { get; set; }
}
