/*
 * A scanned page as stored: its session, the QR and EAN-13 strings, blank type and subtype,
 * rotation, page number and count, current and original image bytes, and the recognition result as
 * JSON. It also records the scan time and a completion time that is nullable, so it can stay unset
 * until recognition finishes.
 */
using Kim.Common.Infrastructure.Enums;

namespace Scan.Application.Contracts.Models;

public class ScannedImage
{
    public Guid ScanId { get; set; }
    public int ScanSessionId { get; set; }
    public string QrCode { get; set; }
    public string Ean13 { get; set; }
    public BlankBarcodeType BlankType { get; set; }
    public FormStationCodes BlankSubType { get; set; }
    public int Rotation { get; set; }
    public int PageNo { get; set; }
    public int PageCount { get; set; }
    public string ContentType { get; set; }
    public byte[] Data { get; set; }
    public byte[] OriginalData { get; set; }
    public string RecognitionJson { get; set; }
    public DateTime ScanTime { get; set; }
    public DateTime? RecognitionCompletedTime { get; set; }
}
