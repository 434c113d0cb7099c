/*
 * Stores the chosen scanner and turns test page images into TestScanResult records. It also
 * returns saved results, images and the test page path, with results and images looked up by
 * scanner name.
 */
using Scan.Application.Contracts.Models;
using FileInfo = Scan.Application.Contracts.Models.FileInfo;

namespace Scan.Application.Contracts.Services;

public interface ITestPageScanService
{
    Task<Scanner> GetScannerAsync();
    Task SaveScannerAsync(Scanner scanner);
    Task<TestScanResult> GetTestScanResultAsync(string scannerName);
    Task<TestScanResult> ProcessImageAsync(TestScanProcessImageInput input);
    Task<TestScanResult> SaveTestPageScanAsync(TestScanResult testScan);
    Task<ScanFile> GetImageAsync(string scannerName);
    Task<FileInfo> GetTestPagePathAsync();
}
