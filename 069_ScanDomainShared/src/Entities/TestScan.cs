/*
 * Records the result of one scanner test: the scanner used, the scan date, whether a QR code and a
 * barcode were found, the captured image bytes with their content type, and an overall success
 * flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Scan.Domain.Shared.Entities;

public class TestScan
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }
    /// <summary>
    /// Описание сканера (DisplayName из TWAIN)
    /// </summary>
    [Required]
    public string ScannerDisplayName { get; set; }
    /// <summary>
    /// Required in the same way as the display name.
    /// </summary>
    [Required]
    public string ScannerName { get; set; }
    public bool QrDetected { get; set; }
    public bool BarcodeDetected { get; set; }
    public DateTime ScanDate { get; set; }
    public string ContentType { get; set; }
    public byte[] Data { get; set; }

    /// <summary>
    /// Признак успешной отработки сканера
    /// </summary>
    public bool Success { get; set; }
}
