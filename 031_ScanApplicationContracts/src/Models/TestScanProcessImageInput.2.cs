/*
 * The file name and scanner names given to ITestPageScanService.ProcessImageAsync for a test page.
 */
namespace Scan.Application.Contracts.Models;

public class TestScanProcessImageInput
{
    public string ScannerName { get; set; }
    public string ScannerDisplayName { get; set; }
    public string FileName { get; set; }
}
