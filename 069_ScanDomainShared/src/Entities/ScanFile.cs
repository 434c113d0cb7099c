/*
 * Keeps a processed scan image under the same Guid as its ScanMetadata, together with the
 * recognition output as JSON and the time recognition finished.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Scan.Domain.Shared.Entities;

[Table("ScanFiles")]
public class ScanFile
{
    [Key]
    public Guid Id { get; set; }

    [ForeignKey(nameof(Id))]
    public ScanMetadata ScanMetadata { get; set; }

    [Required]
    public byte[] Data { get; set; }

    public string ContentType { get; set; }
    public string RecognitionJson { get; set; }

    /// <summary>
    /// Время окончания распознавания
    /// </summary>
    public DateTime? RecognitionCompletedTime { get; set; }
}
