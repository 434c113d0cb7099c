/*
 * Implements IScannerService on top of the folder named by the ScanFolder configuration key.
 * Device listing returns one fixed entry, a single scan returns the bytes of the first file in
 * that folder, and a batch scan copies every file from it into the output folder one second apart.
 */
using System.Collections.Concurrent;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;

namespace Infrastructure.Scanning.Sane.Services;

internal class FromFolderScannerService : IScannerService
{
    private readonly Microsoft.Extensions.Configuration.IConfiguration _config;

    public FromFolderScannerService(Microsoft.Extensions.Configuration.IConfiguration config)
    {
        _config = config;
    }
    public async Task<List<Scan.Application.Contracts.Models.Scanner>> ListDevicesAsync()
    {

        return await Task.FromResult(new List<Scan.Application.Contracts.Models.Scanner>
                {
                    new Scan.Application.Contracts.Models.Scanner
                    {
                        Index = 0,
                        Name = "fake scanner",
                        Vendor = "canon",
                        Model = "drc230",
                        Type = "test"
                    }
                });
    }
    public async Task<byte[]> ScanSingleAsync(
    string deviceName,
    string format,
    Dictionary<string, string>? options = null,
    CancellationToken cancellationToken = default)
    {
        var folderPath = _config["ScanFolder"];

        // A missing key yields null, and Directory.Exists returns false for null, so an unset key
        // and a missing folder both throw here.
        if (!Directory.Exists(folderPath))
            throw new InvalidOperationException("Не задана папка с изображениями");

        // Directory.GetFiles does not define an order, so the file system decides which file comes
        // first. An empty folder yields an empty byte array rather than an error.
        var firstFile = Directory.GetFiles(folderPath).FirstOrDefault();

        if (string.IsNullOrEmpty(firstFile))
            return Array.Empty<byte>();

        return await File.ReadAllBytesAsync(firstFile);
    }


    public async Task ScanBatchAsync(string deviceName, string format, string outputFolder, Dictionary<string, string>? options = null)
    {

        var folderPath = _config["ScanFolder"];

        if (!Directory.Exists(folderPath))
            throw new InvalidOperationException("Не задана папка с изображениями");

        var files = Directory.GetFiles(folderPath);
        foreach (var item in files)
        {
            File.Copy(item,Path.Combine(outputFolder,Path.GetFileName(item)));
            // Each copy is followed by a one-second delay, so a batch of n files takes about n
            // seconds and the files appear in the output folder one at a time.
            await Task.Delay(1000);
        }
    }
}
