/*
 * Runs a scanner test-page check and keeps its results in the TestScans table. ScanTestPageAsync
 * starts a batch scan into a temporary folder and watches it for PNG files. The first file is
 * passed to ProcessImageAsync, which reads barcodes, may rotate the image and saves a TestScan
 * row; its result or exception completes a TaskCompletionSource that a polling loop waits on.
 * SaveTestPageScanAsync later sets Success on that row. GetTestScanResultAsync finds only rows
 * with Success set, while GetImageAsync finds the newest row either way.
 */
using System.Text.Json;
using AutoMapper;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Repository.Ef;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Scan.Domain.Shared.Contracts.BarcodeReader;
using Scan.Domain.Shared.Contracts.BlankTypeDetector;
using Scan.Domain.Shared.Contracts.ProcessImage;
using Scan.Domain.Shared.Contracts.TestPage;
using Scan.Domain.Shared.Entities;
using Scan.Domain.Shared.Enums;
using Scan.Ef;
using ScanFile = Scan.Application.Contracts.Models.ScanFile;

namespace Scan.Application.Services;

internal class TestPageScanService : ITestPageScanService
{
    private readonly IBarcodeReaderService _bcReaderService;
    private readonly IEquipmentService _equipmentService;
    private readonly ITestPageSource _testPageSource;
    private readonly IScanNotificationService _scanNotificationService;
    private readonly IFileWatcher _fileWatcher;
    private readonly IRepository<ScanDbContext> _repository;
    private readonly IBlankTypeService _blankTypeService;
    private readonly IScannerService _scanner;
    private readonly IImageService _imgService;
    private readonly ILogger<TestPageScanService> _logger;
    private readonly Shared.Application.Contracts.Services.IFileSaver _fileSaver;
    private readonly IMapper _mapper;

    public TestPageScanService(
        IRepository<ScanDbContext> repository,
        IBlankTypeService blankTypeService,
        IScannerService scanner,
        IImageService imgService,
        IBarcodeReaderService bcReaderService,
        IEquipmentService equipmentService,
        ITestPageSource testPageSource,
        IScanNotificationService scanNotificationService,
        IFileWatcher fileWatcher,
        ILogger<TestPageScanService> logger,
        Shared.Application.Contracts.Services.IFileSaver fileSaver,
        IMapper mapper, IDbContextFactory<ScanDbContext> dbContextFactory)
    {
        _repository = repository;
        _blankTypeService = blankTypeService;
        _scanner = scanner;
        _imgService = imgService;
        _logger = logger;
        _fileSaver = fileSaver;
        _mapper = mapper;
        _bcReaderService = bcReaderService;
        _equipmentService = equipmentService;
        _testPageSource = testPageSource;
        _scanNotificationService = scanNotificationService;
        _fileWatcher = fileWatcher;
    }

    public async Task<Scan.Application.Contracts.Models.Scanner> GetScannerAsync()
    {
        var scanner = await _equipmentService.GetEquipmentAsync(EquipmentType.Scanner);
        return _mapper.Map<Scan.Application.Contracts.Models.Scanner>(scanner);
    }

    public async Task<List<Scan.Application.Contracts.Models.Scanner>> GetScannersAsync()
    {
        return await _scanner.ListDevicesAsync();
    }

    public async Task SaveScannerAsync(Scan.Application.Contracts.Models.Scanner scanner)
    {
        var equipment = _mapper.Map<ExamManagement.Application.Contracts.Models.Equipment>(scanner);
        await _equipmentService.SaveEquipmentAsync(equipment);
    }

    /// <summary>
    /// Filters to this scanner's scans with Success set and sorts newest first, so
    /// FirstOrDefaultAsync returns the latest confirmed scan, or null if none exists; ProjectTo
    /// builds the mapping into the query itself.
    /// </summary>
    public async Task<TestScanResult?> GetTestScanResultAsync(string scannerName)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var scans = ctx.TestScans
                .Where(s => s.ScannerName == scannerName)
                .Where(s => s.Success)
                .OrderByDescending(s => s.ScanDate);

            return await _mapper.ProjectTo<TestScanResult>(scans).FirstOrDefaultAsync();
        });
    }

    public async Task<TestScanResult> ScanTestPageAsync(TestPageScanRequest scanRequest)
    {
        // Cancelling this token at cleanup ends the watcher registration and any pending polling
        // delay.
        using var scanCts = new CancellationTokenSource();
        // A new folder per call keeps one call's scanned files apart from another's; the "N"
        // format gives 32 hex digits with no hyphens.
        var outputFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        // RunContinuationsAsynchronously keeps code that awaits this task from resuming inline on
        // the watcher callback's thread.
        var firstResultSource = new TaskCompletionSource<TestScanResult>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Zero means no image has been taken yet and one means the first image is claimed; the
        // watcher callback changes it with Interlocked.
        var firstFileClaimed = 0;
        Task? scannerTask = null;

        _logger.LogDebug("TestPageScanService.ScanTestPageAsync: scanRequest - {ScanRequest}",
            JsonSerializer.Serialize(scanRequest));

        try
        {
            Directory.CreateDirectory(outputFolder);

            _fileWatcher.StartWatch(outputFolder, "*.png", async fileName =>
            {
                // CompareExchange sets the flag from 0 to 1 in one atomic step and returns the old
                // value, so only the first callback sees 0 and goes on; even when two files arrive
                // together, exactly one is processed.
                if (Interlocked.CompareExchange(ref firstFileClaimed, 1, 0) != 0)
                {
                    _logger.LogDebug("Ignoring additional test page image: {FileName}", fileName);
                    return;
                }

                try
                {
                    var result = await ProcessImageAsync(new TestScanProcessImageInput
                    {
                        FileName = fileName,
                        ScannerName = scanRequest.Scanner.Name,
                        ScannerDisplayName = $"{scanRequest.Scanner.Vendor} {scanRequest.Scanner.Model}".Trim()
                    });
                    firstResultSource.TrySetResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to process first test page image: {FileName}", fileName);
                    // A processing failure is stored on the task rather than thrown, so it
                    // surfaces when the main method awaits the result.
                    firstResultSource.TrySetException(ex);
                }
            }, scanCts.Token);

            // Not awaited here, so the scan runs while the loop below polls; null Options passes a
            // null dictionary.
            scannerTask = _scanner.ScanBatchAsync(
                scanRequest.Scanner.Name,
                "png",
                outputFolder,
                scanRequest.Options?.ToDictionary(item => item.Key, item => item.Value));

            // The loop ends when either the first image has been processed (or failed) or the
            // scanner has finished.
            while (!firstResultSource.Task.IsCompleted && !scannerTask.IsCompleted)
            {
                await _fileWatcher.FlushAsync();

                // Checking again after the flush skips a needless 250 ms wait if the flush
                // completed the result.
                if (firstResultSource.Task.IsCompleted || scannerTask.IsCompleted)
                    break;

                await Task.Delay(TimeSpan.FromMilliseconds(250), scanCts.Token);
            }

            // Result ready: stop watching so no more files arrive, let the scanner finish, then
            // return the result or rethrow the processing exception.
            if (firstResultSource.Task.IsCompleted)
            {
                await _fileWatcher.StopAsync();
                await scannerTask;
                return await firstResultSource.Task;
            }

            // Scanner finished first; awaiting it rethrows a scan failure, and one more flush
            // gives the watcher a chance to deliver a file written just before the end.
            await scannerTask;
            await _fileWatcher.FlushAsync();

            if (!firstResultSource.Task.IsCompleted)
            {
                await _fileWatcher.StopAsync();
                throw new InvalidOperationException("The scanner did not produce any test page image.");
            }

            await _fileWatcher.StopAsync();
            return await firstResultSource.Task;
        }
        finally
        {
            // Cleanup runs on every exit path; each step catches and logs its own failure so it
            // does not replace the exception already in flight.
            scanCts.Cancel();

            try
            {
                await _fileWatcher.StopAsync();
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to stop file watcher.");
            }

            // If an exception left the scanner still running, waiting for it here stops it writing
            // into the folder before the folder is deleted.
            if (scannerTask is not null && !scannerTask.IsCompleted)
            {
                try
                {
                    await scannerTask;
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "Scanner task failed during cleanup.");
                }
            }

            try
            {
                // Recursive delete removes any images that were ignored or left unprocessed.
                if (Directory.Exists(outputFolder))
                    Directory.Delete(outputFolder, true);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to delete scan output directory: {OutputFolder}", outputFolder);
            }
        }
    }

    public async Task<TestScanResult> ProcessImageAsync(TestScanProcessImageInput input)
    {
        await Task.Delay(1000);
        _logger.LogInformation("start processing file " + input.FileName);

        // FileShare.None opens the file exclusively and throws if another handle still has it
        // open; DeleteOnClose removes the image from disk when the stream is disposed, so
        // afterwards it exists only in the database row.
        await using var fs = new FileStream(
            input.FileName,
            FileMode.Open,
            FileAccess.Read,
            FileShare.None,
            bufferSize: 4096,
            FileOptions.DeleteOnClose);

        var contentType = _imgService.GetContentType(Path.GetExtension(input.FileName));

        // The whole image is read into one array sized to the file length, which is cast to int
        // for the read call.
        var buffer = new byte[fs.Length];
        _ = await fs.ReadAsync(buffer, 0, (int)fs.Length).ConfigureAwait(false);


        _logger.LogInformation("detecting barcodes");
        var barcodes = await _bcReaderService.FindBarcodeAsync(buffer);
        var blankType = _blankTypeService.Parse(barcodes);

        // Both sides are cast to long so the parsed type can be compared with BlankType values.
        // Centralized and school testing blanks are kept as scanned; any other type is rotated
        // using the detected barcodes and subtype.
        if ((long)blankType.Type != (long)BlankType.CentralizedTesting &&
            (long)blankType.Type != (long)BlankType.SchoolTesting)
        {
            _logger.LogInformation("auto rotate image");

            buffer = await _imgService.AutoRotateImageAsync(
                buffer, contentType, barcodes, blankType.Type, blankType.SubType);
        }

        return await _repository.ExecuteAsync(async ctx =>
        {
            // Each flag is true only when at least one barcode of that kind was both found and
            // readable. Success is not set here, so GetTestScanResultAsync does not return this
            // row until SaveTestPageScanAsync sets it.
            var entity = new TestScan
            {
                ScanDate = DateTime.Now,
                BarcodeDetected = barcodes.Any(b => b.Type == BarcodeType.Linear &&
                                                    b.Status == BarcodeStatus.Readable),
                QrDetected = barcodes.Any(b => b.Type == BarcodeType.Qr &&
                                               b.Status == BarcodeStatus.Readable),
                ScannerDisplayName = input.ScannerDisplayName,
                ScannerName = input.ScannerName,
                Data = buffer,
                ContentType = contentType
            };

            await ctx.TestScans.AddAsync(entity);
            await ctx.SaveChangesAsync();
            // Mapping after SaveChangesAsync lets the result carry values set by the save, such as
            // the generated key that SaveTestPageScanAsync later looks up.
            return _mapper.Map<TestScanResult>(entity);
        });
    }

    public async Task<Scan.Application.Contracts.Models.ScanFile?> GetImageAsync(string scannerName)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // Unlike GetTestScanResultAsync, this does not filter on Success, so it returns the
            // newest image even when it was not confirmed.
            var scans = ctx.TestScans
                .Where(s => s.ScannerName == scannerName)
                .OrderByDescending(s => s.ScanDate);

            return await _mapper.ProjectTo<Scan.Application.Contracts.Models.ScanFile>(scans).FirstOrDefaultAsync();
        });
    }

    public async Task<Scan.Application.Contracts.Models.FileInfo> GetTestPagePathAsync()
    {
        var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Тестовая печать");
        var fn = Path.Combine(path, "Тестовая_страница.pdf");
        // The test page is fetched and saved only when the file is missing; later calls reuse it,
        // and the returned path is the folder, not the PDF.
        if (!File.Exists(fn))
        {
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            var buffer = await _testPageSource.GetTestPage();
            _fileSaver.Save(fn, buffer);
        }

        return new Scan.Application.Contracts.Models.FileInfo { Path = path };
    }

    public async Task<TestScanResult> SaveTestPageScanAsync(TestScanResult testScan)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // FirstAsync throws if no row has this Id; only Success is copied from the argument,
            // and every other field of testScan is ignored.
            var entity = await ctx.TestScans.FirstAsync(s => s.Id == testScan.Id);
            entity.Success = testScan.Success;
            await ctx.SaveChangesAsync();
            return _mapper.Map<TestScanResult>(entity);
        });
    }
}
