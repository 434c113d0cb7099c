/*
 * Runs scan sessions from the shared IScanQueue until the host stops. For each session it waits
 * for a start signal, drains the queue's channel reader item by item, runs each work item with a
 * token that is cancelled by host shutdown or by session cancellation, and reports to every
 * SignalR client through ScanHub. A failing item is reported as processingError and the session
 * moves on; processingCompleted is sent only when the session drains with no error and no
 * cancellation. SetCompleted is called after each session's reading ends, whether it finished,
 * failed or was cancelled, and also when the reader is missing.
 */
using System.Threading.Channels;
using Infrastructure.Scanning.Sane.Hubs;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Scan.Application.Contracts.Services.QueueService;

namespace Infrastructure.Scanning.Sane.Services;

/// <summary>
/// Background service that processes queued scan work items.
/// </summary>
public sealed class QueuedHostedService : BackgroundService
{
    private readonly IHubContext<ScanHub> _hub;
    private readonly ILogger<QueuedHostedService> _logger;
    private readonly IScanQueue _queue;

    /// <summary>
    /// Initializes a new instance of the <see cref="QueuedHostedService"/> class.
    /// </summary>
    /// <param name="queue">The scan queue.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="hub">The SignalR hub context.</param>
    public QueuedHostedService(IScanQueue queue, ILogger<QueuedHostedService> logger, IHubContext<ScanHub> hub)
    {
        _queue = queue;
        _logger = logger;
        _hub = hub;
    }

    /// <summary>
    /// Processes queued scan work items until service shutdown.
    /// </summary>
    /// <param name="stoppingToken">Cancellation token for host shutdown.</param>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        _logger.LogInformation("Queue worker started.");

        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                
                // Waits until the queue signals that a session has started; host shutdown cancels
                // this wait and ends the loop through the outer catch.
                var scanSessionId = await _queue.WaitForNextStartAsync(stoppingToken);
                var reader = _queue.Reader;

                // Without a reader, the session is ended at once with SetCompleted and the worker
                // goes back to waiting.
                if (reader is null)
                {
                    _logger.LogError("Queue started but reader is null.");
                    _queue.SetCompleted();
                    continue;
                }

                var sessionCancellationToken = _queue.Token;

                // Items are cancelled by either host shutdown or the queue's session token, and
                // the using disposes the linked source at the end of each loop pass.
                using var sessionCts = CancellationTokenSource.CreateLinkedTokenSource(
                    stoppingToken,
                    sessionCancellationToken);

                var sessionToken = sessionCts.Token;
                var hasError = false;

                try
                {
                    // ReadAllAsync ends once the channel is completed and drained, which is how a
                    // session finishes normally.
                    await foreach (var item in reader.ReadAllAsync(sessionToken))
                    {
                        try
                        {
                            _logger.LogInformation(
                            "Processing queue item. SessionId: {ScanSessionId}",
                            item.ScanSessionId);

                            await item.WorkItem(sessionToken);

                            _logger.LogInformation(
                                "Queue item processed. SessionId: {ScanSessionId}",
                                item.ScanSessionId);
                        }
                        catch (OperationCanceledException) when (sessionToken.IsCancellationRequested)
                        {
                            _logger.LogInformation(
                                "Queue item processing was cancelled. SessionId: {ScanSessionId}",
                                item.ScanSessionId);

                            // Rethrown so that cancellation aborts the whole session instead of
                            // moving on to the next item; the session-level handler below catches
                            // it.
                            throw;
                        }
                        catch (Exception ex)
                        {
                            // Any other item failure is recorded and the loop continues, so one
                            // bad item does not stop the session but does suppress
                            // processingCompleted.
                            hasError = true;

                            _logger.LogError(
                                ex,
                                "Error in work item. SessionId: {ScanSessionId}",
                                item.ScanSessionId);
                            try
                            {
                                // Sent with stoppingToken rather than the session token, and a
                                // failed send is only logged, so notification problems never end
                                // the session.
                                await _hub.Clients.All.SendAsync(
                                "processingError",
                                item.ScanSessionId,
                                ex.Message,
                                stoppingToken);
                            }
                            catch (Exception notifyEx)
                            {
                                _logger.LogError(
                                    notifyEx,
                                    "Failed to send processing error notification.");
                            }
                            

                        }
                    }

                    // Skipped after any item error or cancellation, so a session yields either
                    // processingError events or one processingCompleted, never both.
                    if (!hasError && !sessionToken.IsCancellationRequested)
                    {
                        // Carries the id returned by WaitForNextStartAsync, whereas error events
                        // carry each item's own ScanSessionId. A failed send here is caught by the
                        // general handler below.
                        await _hub.Clients.All.SendAsync(
                                    "processingCompleted",
                                    scanSessionId,
                                    stoppingToken);
                    }
                }
                catch (OperationCanceledException) when (sessionToken.IsCancellationRequested)
                {
                    // Host shutdown also ends up here because it cancels the linked token; after
                    // finally runs, the while condition ends the loop.
                    _logger.LogInformation(
                        "Scan queue was cancelled. SessionId: {ScanSessionId}",
                        scanSessionId);
                }
                catch (ChannelClosedException ex)
                {
                    // A channel completed with an error can surface here as
                    // ChannelClosedException; it is logged as a warning and the session still gets
                    // SetCompleted.
                    _logger.LogWarning(
                        ex,
                        "Scan queue channel was closed unexpectedly. SessionId: {ScanSessionId}",
                        scanSessionId);
                }
                catch (Exception ex)
                {
                    _logger.LogError(
                        ex,
                        "Unexpected queue processing error. SessionId: {ScanSessionId}",
                        scanSessionId);
                }
                finally
                {
                    // Runs for every session that reached this try, so the queue is told the
                    // session is over after success, error and cancellation alike.
                    _queue.SetCompleted();
                }
            }
            catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
            {
                // Only cancellation caused by host shutdown breaks out; other exceptions,
                // including other cancellations, are logged and the loop waits for the next
                // session.
                _logger.LogInformation("Queue worker is stopping.");
                break;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Unexpected queue worker error.");
            }
        }

        _logger.LogInformation("Queue worker stopped.");
    }
}
