/*
 * Runs one scan session. It writes the scanner's PNG output into a fresh temporary folder and
 * watches that folder for new files. Each file is queued as an image-processing job under the
 * session id. While the scanner runs, the watcher is flushed every 250 ms so images are processed
 * during the scan. After the scanner finishes, the watcher is flushed and stopped, completion is
 * reported, and the queue is drained. On any failure the queue is cancelled and the error is
 * reported. The folder is always removed at the end.
 */
using Microsoft.Extensions.Logging;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Scan.Application.Contracts.Services.QueueService;
using System.Text.Json;

namespace Scan.Application.Services
{
    internal sealed class ScanningService : IScanningService
    {
        private readonly IScanQueue _queue;
        private readonly IScannerService _scanner;
        private readonly IScannerOptionsService _scannerOptionsService;
        private readonly IScanNotificationService _scanNotificationService;
        private readonly IFileWatcher _fileWatcher;
        private readonly ILogger<ScanningService> _logger;
        private readonly IScanProcessService _scanProcessService;

        public ScanningService(
            IScannerService scanner,
            IScanQueue queue,
            IScannerOptionsService scannerOptionsService,
            IScanProcessService scanProcessService,
            IScanNotificationService scanNotificationService,
            IFileWatcher fileWatcher,
            ILogger<ScanningService> logger)
        {
            _scanner = scanner;
            _queue = queue;
            _scannerOptionsService = scannerOptionsService;
            _scanProcessService = scanProcessService;
            _scanNotificationService = scanNotificationService;
            _fileWatcher = fileWatcher;
            _logger = logger;
        }

        public async Task StartScanAsync(StartScanRequest request)
        {
            using var scanCts = new CancellationTokenSource();
            // A GUID in "N" format gives each scan its own folder, so concurrent sessions never
            // see each other's files.
            var outputFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var queueStarted = false;

            try
            {
                var options = await GetScannerOptionsAsync(request);
                Directory.CreateDirectory(outputFolder);

                // queueStarted records that Start ran, so the catch blocks cancel the queue only
                // if it was started. A failure reading options or creating the folder skips the
                // cancel.
                _queue.Start(request.ScanSessionId);
                queueStarted = true;

                _fileWatcher.StartWatch(
                    outputFolder,
                    "*.png",
                    async fileName =>
                    {
                        _logger.LogDebug("New scanned file is ready: {FileName}", fileName);

                        await _queue.EnqueueAsync(
                            request.ScanSessionId,
                            async cancellationToken =>
                            {
                                _logger.LogDebug(
                                    "Start image processing. FileName: {FileName}, SessionId: {ScanSessionId}",
                                    fileName,
                                    request.ScanSessionId);

                                // The "png" format matches the watch filter and the format given
                                // to the scanner.
                                await _scanProcessService.ProcessImageAsync(
                                    fileName,
                                    "png",
                                    request.ExamModuleId,
                                    request.ScanSessionId);
                            });
                    },
                    scanCts.Token);

                var scannerTask = _scanner.ScanBatchAsync(
                    request.Scanner.Name,
                    "png",
                    outputFolder,
                    options);


                // Flushing while the scanner runs hands finished files to the queue during the
                // batch. The delay uses the scan token, so cancelling it ends the loop with
                // OperationCanceledException.
                while (!scannerTask.IsCompleted)
                {
                    await _fileWatcher.FlushAsync();
                    await Task.Delay(TimeSpan.FromMilliseconds(250), scanCts.Token);
                }

                // Awaiting the completed task rethrows any scanner exception into the catch blocks
                // below.
                await scannerTask;

                await _fileWatcher.FlushAsync();
                // Completion is reported before the queue has finished processing the queued
                // images.
                await _scanNotificationService.ScanCompleted(request.ScanSessionId);
                await _fileWatcher.StopAsync();

                _queue.Complete();
                // Success waits for all queued jobs before the finally block deletes the folder
                // the jobs read from.
                await _queue.WaitForCompletionAsync();
            }
            catch (OperationCanceledException) when (scanCts.IsCancellationRequested)
            {
                if (queueStarted)
                {
                    _queue.Cancel();
                }

                await _scanNotificationService.ScanError(request.ScanSessionId, "Scan was cancelled.");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Scan failed. SessionId: {ScanSessionId}", request.ScanSessionId);

                scanCts.Cancel();

                if (queueStarted)
                {
                    _queue.Cancel();
                }

                await _scanNotificationService.ScanError(request.ScanSessionId, ex.Message);
            }
            finally
            {
                // Cancels the token on every exit path, which stops the watcher callback
                // registration and any pending delay.
                scanCts.Cancel();

                try
                {
                    // Stops the watcher again so error paths are covered too. A failure is logged
                    // as a warning, so it does not replace an error already reported.
                    await _fileWatcher.StopAsync();
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "Failed to stop file watcher.");
                }

                try
                {
                    if (Directory.Exists(outputFolder))
                    {
                        Directory.Delete(outputFolder, recursive: true);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(ex, "Failed to delete scan output directory: {OutputFolder}", outputFolder);
                }
            }
        }
        /// <summary>
        /// Any failure yields an empty dictionary, so the scan still runs, just without custom
        /// options. The JSON must be a flat object of string values; numbers or nested objects
        /// raise JsonException and also give an empty set.
        /// </summary>
        private async Task<Dictionary<string, string>> GetScannerOptionsAsync(StartScanRequest request)
        {
            try
            {
                var scannerOptions = await _scannerOptionsService.GetScannerOptionsAsync(request.Scanner.Vendor, request.Scanner.Model);
                var json = scannerOptions?.OptionsJson;
                if (string.IsNullOrWhiteSpace(json))
                {
                    return [];
                }

                return JsonSerializer.Deserialize<Dictionary<string, string>>(json) ?? [];
            }
            catch (JsonException ex)
            {
                _logger.LogError(ex, "Invalid scanner options JSON.");
                return [];
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Scanner options error.");
                return [];
            }
        }
    }
}
