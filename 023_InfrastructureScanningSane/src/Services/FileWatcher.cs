/*
 * Watches one directory and hands each matching file to a callback once the file has a stable
 * nonzero size and can be opened exclusively. Created and Changed events and FlushAsync's
 * directory scan all feed ScheduleFileProcessing, which allows one task per full path at a time. A
 * path whose callback finished stays tracked and is skipped until the watcher stops; a path that
 * failed, vanished or never settled is dropped so a later event or flush retries it. StopAsync,
 * Dispose and cancelling StartWatch's token share one stop task per start, which waits for
 * in-flight work and resets state so StartWatch can run again.
 */
using Microsoft.Extensions.Logging;
using Scan.Application.Contracts.Services;
using System.Collections.Concurrent;


namespace Infrastructure.Scanning.Sane.Services;

/// <summary>
/// Watches a configured directory for new scanned files and notifies listener callbacks.
/// </summary>
internal sealed class FileWatcher : IFileWatcher, IDisposable
{
    private readonly ILogger<FileWatcher> _logger;
    /// <summary>
    /// Maps each full path to its running processing task; each task removes its own entry when it
    /// finishes, and FlushAsync and StopWatchAsync await whatever is here. Keys compare
    /// case-insensitively, so paths that differ only in letter case count as one file.
    /// </summary>
    private readonly ConcurrentDictionary<string, Task> _processingTasks = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Holds paths that are scheduled or already delivered to the callback and acts as the
    /// duplicate filter, since a file being written raises many Changed events. Entries are removed
    /// on failure and cleared on stop.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte> _trackedFiles = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Guards the mutable fields below together with the check-then-add in ScheduleFileProcessing.
    /// </summary>
    private readonly object _sync = new();

    private FileSystemWatcher? _watcher;
    private CancellationTokenSource? _watcherCts;
    private Func<string, Task>? _callback;
    private string? _directory;
    private string? _searchPattern;
    /// <summary>
    /// Cached stop operation, so repeated stop requests share one run; StartWatch resets it to null
    /// so the next session can be stopped again.
    /// </summary>
    private Task? _stopTask;
    private bool _started;

    /// <summary>
    /// Initializes a new instance of the <see cref="FileWatcher"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    public FileWatcher(ILogger<FileWatcher> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Starts watching directory for files matching search pattern.
    /// </summary>
    /// <param name="directory">Directory to watch.</param>
    /// <param name="searchPattern">File search pattern.</param>
    /// <param name="callback">Callback invoked for discovered files.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    public void StartWatch(
        string directory,
        string searchPattern,
        Func<string, Task> callback,
        CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(directory))
        {
            throw new ArgumentException("Directory is required.", nameof(directory));
        }

        if (string.IsNullOrWhiteSpace(searchPattern))
        {
            throw new ArgumentException("Search pattern is required.", nameof(searchPattern));
        }

        ArgumentNullException.ThrowIfNull(callback);

        // Normalised to a full path so the watcher and the dictionary keys built from event and
        // flush paths use the same form.
        var fullDirectory = Path.GetFullPath(directory);

        if (!Directory.Exists(fullDirectory))
        {
            throw new DirectoryNotFoundException($"Directory does not exist: {fullDirectory}");
        }

        lock (_sync)
        {
            if (_started)
            {
                throw new InvalidOperationException("File watcher is already started.");
            }

            // An already-cancelled token makes the call a silent no-op: nothing starts and no
            // exception is thrown.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            _stopTask = null;
            _directory = fullDirectory;
            _searchPattern = searchPattern;
            _callback = callback;
            // Linked so that cancelling the caller's token also stops the watcher through the
            // registration below, while the watcher keeps its own source to dispose on stop.
            _watcherCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            // Including Size and LastWrite in the filter makes Changed fire while a file is still
            // being written, and each such event retries scheduling. Events stay off until the
            // handlers are attached and _started is set.
            _watcher = new FileSystemWatcher(fullDirectory, searchPattern)
            {
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite,
                IncludeSubdirectories = false,
                InternalBufferSize = 64 * 1024,
                EnableRaisingEvents = false
            };

            _watcher.Created += OnFileCreated;
            _watcher.Changed += OnFileChanged;
            _watcher.Error += OnWatcherError;

            _started = true;
            _watcher.EnableRaisingEvents = true;

            var watcherCts = _watcherCts.Token;
            // Cancellation of the caller's token thus ends in the same stop path as StopAsync.
            watcherCts.Register(state => ((FileWatcher)state!).RequestStop(), this);
        }

        _logger.LogDebug(
            "File watcher started. Directory: {Directory}, Pattern: {Pattern}",
            fullDirectory,
            searchPattern);
    }

    /// <summary>
    /// Synchronizes directory content with watcher state: finds missed files and processes them.
    /// </summary>
    public async Task FlushAsync()
    {
        string? directory;
        string? searchPattern;
        Func<string, Task>? callback;
        CancellationToken cancellationToken;

        // State is copied under the lock so the scan below uses one consistent snapshot even if a
        // stop runs at the same time; when the watcher is not started, the flush does nothing.
        lock (_sync)
        {
            if (!_started || _directory is null || _searchPattern is null || _callback is null || _watcherCts is null)
            {
                return;
            }

            directory = _directory;
            searchPattern = _searchPattern;
            callback = _callback;
            cancellationToken = _watcherCts.Token;
        }

        string[] existingFiles;

        try
        {
            // Only the top directory is scanned, matching IncludeSubdirectories = false, and paths
            // are normalised like event paths so already-tracked files are recognised.
            existingFiles = Directory
                .EnumerateFiles(directory!, searchPattern!, SearchOption.TopDirectoryOnly)
                .Select(Path.GetFullPath)
                .ToArray();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to enumerate files during watcher flush. Directory: {Directory}", directory);
            // Enumeration errors are logged and rethrown to the caller, whereas processing errors
            // never leave their tasks.
            throw;
        }

        _logger.LogDebug("File watcher flush started. Files found: {Count}", existingFiles.Length);

        // Files already tracked, in progress or delivered, are skipped by ScheduleFileProcessing,
        // so a flush only picks up files that events missed or earlier attempts dropped.
        foreach (var filePath in existingFiles)
        {
            ScheduleFileProcessing(filePath, callback!, cancellationToken);
        }

        // Waits for every processing task, including tasks that watcher events start during the
        // flush, not only the files found here.
        await WaitForProcessingTasksAsync();

        _logger.LogDebug("File watcher flush completed.");
    }

    /// <summary>
    /// Stops file watching.
    /// </summary>
    public Task StopAsync()
    {
        return RequestStopAsync();
    }

    /// <summary>
    /// Disposes watcher resources.
    /// </summary>
    public void Dispose()
    {
        // Does not block: the stop runs in the background and a failure is only logged. Because
        // the stop task is shared, a Dispose after StopAsync reuses the finished task.
        _ = RequestStopAsync().ContinueWith(
            task =>
            {
                if (task.IsFaulted)
                {
                    _logger.LogError(task.Exception, "Failed to dispose file watcher.");
                }
            },
            CancellationToken.None,
            TaskContinuationOptions.ExecuteSynchronously,
            TaskScheduler.Default);
    }

    /// <summary>
    /// Copies the callback and token under the lock, then passes the normalised path on;
    /// ScheduleFileProcessing drops duplicates.
    /// </summary>
    private void OnFileCreated(object sender, FileSystemEventArgs args)
    {
        Func<string, Task>? callback;
        CancellationToken cancellationToken;
        string filePath;

        lock (_sync)
        {
            if (!_started || _callback is null || _watcherCts is null)
            {
                return;
            }

            callback = _callback;
            cancellationToken = _watcherCts.Token;
            filePath = Path.GetFullPath(args.FullPath);
        }

        ScheduleFileProcessing(filePath, callback, cancellationToken);
    }

    /// <summary>
    /// Changed fires repeatedly while a file grows, and those repeats stop at the _trackedFiles
    /// check.
    /// </summary>
    private void OnFileChanged(object sender, FileSystemEventArgs args)
    {
        Func<string, Task>? callback;
        CancellationToken cancellationToken;
        string filePath;

        lock (_sync)
        {
            if (!_started || _callback is null || _watcherCts is null)
            {
                return;
            }

            callback = _callback;
            cancellationToken = _watcherCts.Token;
            filePath = Path.GetFullPath(args.FullPath);
        }

        ScheduleFileProcessing(filePath, callback, cancellationToken);
    }

    private void ScheduleFileProcessing(
        string filePath,
        Func<string, Task> callback,
        CancellationToken cancellationToken)
    {
        Task processingTask;

        lock (_sync)
        {
            // Checked again under the lock because a stop may have run between the caller's
            // snapshot and this point.
            if (!_started)
            {
                return;
            }

            // TryAdd fails while the path is being processed or after it was delivered, so each
            // path gets at most one task until it fails or the watcher stops.
            if (!_trackedFiles.TryAdd(filePath, 0))
            {
                _logger.LogDebug("File is already scheduled: {FilePath}", filePath);
                return;
            }

            processingTask = ProcessCreatedFileAsync(filePath, callback, cancellationToken);
            // The entry is stored before the continuation is attached, so a task that has already
            // completed still finds and removes its own entry.
            _processingTasks[filePath] = processingTask;

            // The removal matches both key and task, so when a path is rescheduled with a new
            // task, a late continuation of the old task cannot delete the new entry.
            _ = processingTask.ContinueWith(
                _ => _processingTasks.TryRemove(new KeyValuePair<string, Task>(filePath, processingTask)),
                CancellationToken.None,
                TaskContinuationOptions.ExecuteSynchronously,
                TaskScheduler.Default);
        }
    }

    private async Task ProcessCreatedFileAsync(
        string filePath,
        Func<string, Task> callback,
        CancellationToken cancellationToken)
    {
        // Records whether the callback returned normally; only in that case does the path stay in
        // _trackedFiles as delivered.
        var callbackCompleted = false;

        try
        {
            var ready = await WaitUntilFileIsReadyAsync(filePath, cancellationToken);

            if (!ready)
            {
                _logger.LogWarning("File did not become ready: {FilePath}", filePath);
                return;
            }

            var fileName = Path.GetFileName(filePath);
            _logger.LogDebug("Created file is ready: {FileName}", fileName);

            await callback(filePath);
            callbackCompleted = true;
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            // Reached when the watcher's token is cancelled during the readiness wait or the
            // callback; any other OperationCanceledException is logged as an error below.
            _logger.LogDebug("File processing cancelled: {FilePath}", filePath);
        }
        catch (FileNotFoundException)
        {
            // A file deleted during the readiness wait only makes that wait return false, so this
            // handler covers the file vanishing inside the callback.
            _logger.LogDebug("File disappeared before processing: {FilePath}", filePath);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to process created file: {FilePath}", filePath);
        }
        finally
        {
            // Dropping the path after any failure, cancellation or timeout lets a later Changed
            // event or FlushAsync try the file again.
            if (!callbackCompleted)
            {
                _trackedFiles.TryRemove(filePath, out _);
            }
        }
    }

    private async Task WaitForProcessingTasksAsync()
    {
        // Loops because new tasks can be scheduled while it awaits, and returns only after it
        // finds the dictionary empty.
        while (true)
        {
            Task[] activeTasks;

            lock (_sync)
            {
                activeTasks = _processingTasks.Values.ToArray();
            }

            if (activeTasks.Length == 0)
            {
                return;
            }

            await Task.WhenAll(activeTasks);
        }
    }

    private static async Task<bool> WaitUntilFileIsReadyAsync(string filePath, CancellationToken cancellationToken)
    {
        // With 120 attempts and a 250 ms delay, a file gets roughly 30 seconds to settle before it
        // is reported as not ready.
        const int maxAttempts = 120;
        const int delayMs = 250;
        const int stableChecksRequired = 2;

        // -1 never equals a real length, so the first reading always resets the stable count.
        long previousLength = -1;
        var stableChecks = 0;

        for (var attempt = 0; attempt < maxAttempts; attempt++)
        {
            // Cancellation surfaces as OperationCanceledException here or from Task.Delay and is
            // handled in ProcessCreatedFileAsync.
            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                // A missing file uses up an attempt but leaves previousLength and the stable count
                // unchanged.
                if (!File.Exists(filePath))
                {
                    await Task.Delay(delayMs, cancellationToken);
                    continue;
                }

                var currentLength = new FileInfo(filePath).Length;

                // A length counts as stable only if it is nonzero and equal to the previous
                // reading, so two stable checks need three equal readings. Readings 100, 200, 200,
                // 200 give counts 0, 0, 1, 2, and the fourth reading goes on to the exclusive-open
                // test.
                if (currentLength > 0 && currentLength == previousLength)
                {
                    stableChecks++;
                }
                else
                {
                    stableChecks = 0;
                }

                previousLength = currentLength;

                // Once the size is stable the count stays at 2 or more on later equal readings, so
                // a failed exclusive open is retried on each following attempt.
                if (stableChecks >= stableChecksRequired && CanOpenWithoutSharing(filePath))
                {
                    return true;
                }
            }
            catch (FileNotFoundException)
            {
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }

            // IO and access errors while reading the length or opening the file count as not ready
            // yet, and the loop waits and retries.
            await Task.Delay(delayMs, cancellationToken);
        }

        return false;
    }

    private static bool CanOpenWithoutSharing(string filePath)
    {
        try
        {
            // On platforms that enforce file sharing, opening with FileShare.None throws
            // IOException while another handle blocks exclusive access, and that is taken to mean
            // the file is still busy. The stream is closed right after the check.
            using var stream = new FileStream(
                filePath,
                FileMode.Open,
                FileAccess.Read,
                FileShare.None,
                bufferSize: 4096,
                options: FileOptions.SequentialScan);

            // A file that became empty after the size check is reported as not ready.
            return stream.Length > 0;
        }
        catch (FileNotFoundException)
        {
            return false;
        }
        catch (IOException)
        {
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
    }

    private void OnWatcherError(object sender, ErrorEventArgs args)
    {
        // After an error such as an internal buffer overflow, events may be lost. Nothing restarts
        // the watcher here, so recovery depends on a caller invoking FlushAsync.
        _logger.LogError(
            args.GetException(),
            "FileSystemWatcher error. Missed files will be found by FlushAsync().");
    }

    /// <summary>
    /// Fire-and-forget form used by the token registration, which cannot await.
    /// </summary>
    private void RequestStop()
    {
        _ = RequestStopAsync();
    }

    private Task RequestStopAsync()
    {
        lock (_sync)
        {
            // Later callers get the same task, so concurrent StopAsync, Dispose and cancellation
            // perform a single stop.
            if (_stopTask is not null)
            {
                return _stopTask;
            }

            _stopTask = StopWatchAsync();
            return _stopTask;
        }
    }

    private async Task StopWatchAsync()
    {
        FileSystemWatcher? watcher;
        CancellationTokenSource? watcherCts;
        Task[] activeTasks;

        lock (_sync)
        {
            if (!_started)
            {
                return;
            }

            // Cleared first, under the lock, so event handlers, FlushAsync and
            // ScheduleFileProcessing stop accepting work before the watcher is torn down.
            _started = false;

            watcher = _watcher;
            _watcher = null;

            watcherCts = _watcherCts;
            _watcherCts = null;

            _callback = null;
            activeTasks = _processingTasks.Values.ToArray();
        }

        if (watcher is not null)
        {
            // Events are disabled and the handlers detached before disposal, so the old watcher
            // raises no further callbacks.
            watcher.EnableRaisingEvents = false;
            watcher.Created -= OnFileCreated;
            watcher.Changed -= OnFileChanged;
            watcher.Error -= OnWatcherError;
            watcher.Dispose();
        }

        try
        {
            if (activeTasks.Length > 0)
            {
                // In-flight tasks are awaited, not cancelled here, and they run to their end
                // unless the stop came from token cancellation.
                await Task.WhenAll(activeTasks);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "One or more file processing tasks failed.");
        }
        finally
        {
            // The linked source is disposed only after the tasks finish, because they still hold
            // its token.
            watcherCts?.Dispose();

            lock (_sync)
            {
                // Checked again because StartWatch may have run while this method awaited; in that
                // case the new session's tracking and settings are left alone. Clearing
                // _trackedFiles means files delivered before the stop are handed over again if
                // they are found after a restart.
                if (!_started)
                {
                    _trackedFiles.Clear();
                    _processingTasks.Clear();
                    _directory = null;
                    _searchPattern = null;
                }
            }
        }

        _logger.LogDebug("File watcher stopped.");
    }
}
