/*
 * Outcome of a test page scan: the scanner names, whether a QR code and a barcode were found, the
 * scan date and overall success.
 */
namespace Scan.Application.Contracts.Models;

public class TestScanResult
{
    public int Id { get; set; }
    public string ScannerDisplayName { get; set; }
    public string ScannerName { get; set; }
    public bool QrDetected { get; set; }
    public bool BarcodeDetected { get; set; }
    public DateTime ScanDate { get; set; }
    public bool Success { get; set; }
}
