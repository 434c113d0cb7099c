/*
 * Records the result for one processed image: when it was processed, its processing time, the
 * EAN-13 and QR strings and a scan type; ScanSession.Images collects these.
 */
namespace Scan.Application.Contracts.Models;

public class ImageInfo
{
    public DateTime ProcessedDateTime { get; set; }
    public int TimeOfProcessing { get; set; }
    public string Ean13 { get; set; }
    public string QrCode { get; set; }
    public string ScanType { get; set; }
}
