/*
 * Describes one exported image: its id, file names, order number, MD5 checksum, barcode and QR
 * text, blank, form-station and bad-format codes as integers, and the exam context it belongs to.
 */
using System;

namespace Scan.Domain.Shared.Models.Export;

public class ImageInfo
{
    public Guid ImageId { get; set; }
    public string FileName { get; set; }
    public string RecognizeFileName { get; set; }
    public int OrderNumber { get; set; }
    public string Md5 { get; set; }
    public string Barcode { get; set; }
    public string QrCode { get; set; }
    public int BlankTypeCode { get; set; }
    public int FormStationCode { get; set; }
    public int BadFormatType { get; set; }
    public string Comment { get; set; }
    public int AuditoryNumber { get; set; }
    public int StationCode { get; set; }
    public int SubjectCode { get; set; }
    public DateTime ExamDate { get; set; }
    public string NextBlankBarcode { get; set; }
    public DateTime ScanTime { get; set; }
    public DateTime CompletedTime { get; set; }
    public bool AllowSituation { get; set; }
    /// <summary>
    /// Nullable, because an image may not be tied to any rescan request.
    /// </summary>
    public Guid? RescanRequestId { get; set; }
}
