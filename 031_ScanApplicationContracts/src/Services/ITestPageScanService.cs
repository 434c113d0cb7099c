/*
 * Contract for test-page scanning: choosing and saving the scanner, scanning a test page, and
 * saving or reading results and images by scanner name. The FileInfo alias refers to the model
 * type, not System.IO.FileInfo.
 */
using Scan.Application.Contracts.Models;
using FileInfo = Scan.Application.Contracts.Models.FileInfo;

namespace Scan.Application.Contracts.Services;
public interface ITestPageScanService
{
    Task<Scanner?> GetScannerAsync();

    /// <summary>
    /// The returned list itself may be null, not just empty.
    /// </summary>
    Task<List<Scanner>?> GetScannersAsync();

    /// <summary>
    /// Mentares a DB-be és a Config fájlba
    /// </summary>
    Task SaveScannerAsync(Scanner scanner);

    Task<TestScanResult> GetTestScanResultAsync(string scannerName);

    /// <summary>
    /// Szkenneles
    /// </summary>
    Task<TestScanResult> ScanTestPageAsync(TestPageScanRequest scanRequest);

    Task<TestScanResult> SaveTestPageScanAsync(TestScanResult testScan);

    Task<ScanFile> GetImageAsync(string scannerName);

    Task<FileInfo> GetTestPagePathAsync();
}
