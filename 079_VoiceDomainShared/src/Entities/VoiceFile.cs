using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace Voice.Domain.Shared.Entities;

/// <summary>
/// Файл записи голосового ответа
/// </summary>
[Index(nameof(VoiceRecordId), nameof(ContentType), IsUnique = true)]
public class VoiceFile
{
    /// <summary>
    /// Идентификатор файла
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public Guid Id { get; set; }

    /// <summary>
    /// Идентификатор записи
    /// </summary>
    public Guid VoiceRecordId { get; set; }

    /// <summary>
    /// Запись
    /// </summary>
    [ForeignKey(nameof(VoiceRecordId))]
    public VoiceRecord VoiceRecord { get; set; }

    /// <summary>
    /// Буфер данных
    /// </summary>
    [Required]
    public byte[] Data { get; set; }

    /// <summary>
    /// Тип аудио
    /// </summary>
    [Required]
    public string ContentType { get; protected set; }
}
