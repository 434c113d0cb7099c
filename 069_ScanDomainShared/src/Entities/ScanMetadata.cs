using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;

namespace Scan.Domain.Shared.Entities;

/// <summary>
/// Информация по распознанному бланку
/// </summary>
[Table("Scans")]
public class ScanMetadata : IFilterable
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public Guid Id { get; set; }

    public int ScanSessionId { get; set; }

    /// <summary>
    /// Значение QR-кода. Корректируется пользователем на этапе сканирования. Может отличаться от того, что записано в EAN13.
    /// </summary>
    public string QrCode { get; set; }

    /// <summary>
    /// Штрих-код. Идентификатор бланка.
    /// Дефолт - значение, полученное технологом при чтении баркода. Если распознать баркод не удалось,
    /// то значение распознанного штрих-кода задаётся в диалоге в ручном режиме.
    /// При редактировании результатов сканирования эти значения могут быть отредактированы вручную.
    /// В этом случае штрих код берется из настроек принтера. У каждой станции есть свой соответствующий ей код последовательности штрих-кодов.
    /// </summary>
    public string Ean13 { get; set; }

    /// <summary>
    /// Штрих-код следующего бланка.
    /// </summary>
    public string NextBlankEan13 { get; set; }

    public int SubjectCode { get; set; }

    [Required]
    public BlankBarcodeType BlankType { get; set; }
    public FormStationCodes BlankSubType { get; set; }
    public BadFormatType BadFormatType { get; set; }
    public string Comment { get; set; }
    public bool NotFoundNextBlank { get; set; }
    public bool NotFoundPreviousBlank { get; set; }
    /// <summary>
    /// Порядковый номер (порядок сканирования)
    /// </summary>
    public int Order { get; set; }
    public int Rotation { get; set; }
    /// <summary>
    /// Номер страницы в бланке
    /// </summary>
    public int PageNo { get; set; }
    public int PageCount { get; set; }
    public bool IsDeleted { get; set; }
    public DateTime ScanTime { get; set; }
    public int TimeOfProcessing { get; set; }

    /// <summary>
    /// Время редактирования баркода
    /// </summary>
    public DateTime? EanChangeDate { get; set; }

    [ForeignKey(nameof(ScanSessionId))]
    public ScanSession ScanSession { get; set; }
    public ScanFile ScanFile { get; set; }
    public OriginalScanFile OriginalScanFile { get; set; }
}
