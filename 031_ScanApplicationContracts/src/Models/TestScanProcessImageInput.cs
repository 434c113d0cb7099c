/*
 * Names a test scan image file and the scanner that produced it, by internal and display name.
 */
namespace Scan.Application.Contracts.Models;

public class TestScanProcessImageInput
{
    public string ScannerName { get; set; }
    public string ScannerDisplayName { get; set; }
    public string FileName { get; set; }
}
