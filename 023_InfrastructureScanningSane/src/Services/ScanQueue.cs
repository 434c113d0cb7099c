/*
 * Coordinates one scan session at a time between producers that enqueue work items and a single
 * consumer. The consumer awaits WaitForNextStartAsync, which yields the session id once Start
 * runs. Start creates a fresh bounded channel, cancellation source and completion signal.
 * Producers call EnqueueAsync, then Complete to close the channel or Cancel to close it and also
 * cancel the token. The consumer reads Reader, honours Token, and calls SetCompleted, which
 * releases WaitForCompletionAsync and allows the next Start. All fields are read and swapped under
 * one lock.
 */
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services.QueueService;
using System.Threading.Channels;

namespace Infrastructure.Scanning.Sane.Services;

public sealed class ScanQueue : IScanQueue, IDisposable
{
    /// <summary>
    /// At most ten items wait in the channel; further writes wait until there is room.
    /// </summary>
    private const int Capacity = 10;

    private Channel<ScanQueueItem>? _channel;
    private CancellationTokenSource? _cts;
    private TaskCompletionSource? _completion;
    /// <summary>
    /// Start completes it with the session id and then replaces it, so each start wakes the waiters
    /// registered before it exactly once.
    /// </summary>
    private TaskCompletionSource<int>? _nextStart;
    /// <summary>
    /// True from Start until SetCompleted or Dispose, and while true a second Start throws.
    /// </summary>
    private bool _started;
    private readonly object _sync = new();

    public ScanQueue()
    {
        _nextStart = CreateStartCompletionSource();
    }

    public ChannelReader<ScanQueueItem>? Reader
    {
        get
        {
            lock (_sync)
            {
                return _channel?.Reader;
            }
        }
    }

    public CancellationToken Token
    {
        get
        {
            lock (_sync)
            {
                return (_cts ?? throw new InvalidOperationException("Queue not started.")).Token;
            }
        }
    }

    public void Start(int scanSessionId)
    {
        TaskCompletionSource<int> nextStart;
        lock (_sync)
        {
            if (_started)
            {
                throw new InvalidOperationException("Another scan is already running.");
            }

            // The previous session's token source is disposed only here, when the next session
            // starts.
            _cts?.Dispose();
            _cts = new CancellationTokenSource();
            _channel = CreateChannel();
            _completion = CreateCompletionSource();
            _started = true;
            nextStart = _nextStart
                ?? throw new InvalidOperationException("Queue start signal is not initialized.");
            _nextStart = CreateStartCompletionSource();
        }

        // Signalled after the lock is released; because continuations run asynchronously, the
        // waiting consumer does not resume on this thread.
        nextStart.TrySetResult(scanSessionId);
    }

    public async ValueTask EnqueueAsync(
        int scanSessionId,
        Func<CancellationToken, Task> workItem)
    {
        ArgumentNullException.ThrowIfNull(workItem);
        Channel<ScanQueueItem> channel;
        CancellationToken token;
        lock (_sync)
        {
            if (!_started || _channel == null || _cts == null)
            {
                throw new InvalidOperationException("Queue not started.");
            }

            channel = _channel;
            token = _cts.Token;
        }

        // Written outside the lock because the write may wait for room in the channel; cancelling
        // the session aborts a waiting write.
        await channel.Writer.WriteAsync(new ScanQueueItem(scanSessionId, workItem), token);
    }

    public void Complete()
    {
        lock (_sync)
        {
            var channel = _channel;
            if (channel == null)
            {
                return;
            }

            // Only closes the writer: items already queued can still be read, and the session
            // stays started until SetCompleted.
            channel.Writer.TryComplete();
        }
    }

    public void Cancel()
    {
        CancellationTokenSource? cts;
        lock (_sync)
        {
            cts = _cts;
            var channel = _channel;
            channel?.Writer.TryComplete();
        }

        // Cancelled after the lock is released, so token callbacks do not run while the lock is
        // held.
        cts?.Cancel();
    }

    public async Task WaitForCompletionAsync()
    {
        Task completion;
        lock (_sync)
        {
            completion = _completion?.Task
                ?? throw new InvalidOperationException("Queue not started.");
        }

        await completion;
    }

    public async Task<int> WaitForNextStartAsync(CancellationToken cancellationToken)
    {
        Task<int> nextStart;
        lock (_sync)
        {
            nextStart = _nextStart?.Task
                ?? throw new InvalidOperationException("Queue start signal is not initialized.");
        }

        // WaitAsync ends only this wait on cancellation; the start signal itself is left intact
        // for other waiters.
        return await nextStart.WaitAsync(cancellationToken);
    }

    public void SetCompleted()
    {
        lock (_sync)
        {
            _completion?.TrySetResult();
            _started = false;
        }
    }

    public void Dispose()
    {
        CancellationTokenSource? cts;
        lock (_sync)
        {
            cts = _cts;
            _channel?.Writer.TryComplete();
            // Anyone awaiting the completion or start signals sees cancellation instead of waiting
            // forever.
            _completion?.TrySetCanceled();
            _nextStart?.TrySetCanceled();
            _channel = null;
            _cts = null;
            _completion = null;
            _nextStart = null;
            _started = false;
        }

        cts?.Cancel();
        cts?.Dispose();
    }

    private static Channel<ScanQueueItem> CreateChannel()
    {
        return Channel.CreateBounded<ScanQueueItem>(new BoundedChannelOptions(Capacity)
        {
            FullMode = BoundedChannelFullMode.Wait,
            SingleReader = true,
            SingleWriter = false,
            AllowSynchronousContinuations = false
        });
    }

    private static TaskCompletionSource CreateCompletionSource()
    {
        return new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
    }

    private static TaskCompletionSource<int> CreateStartCompletionSource()
    {
        return new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
    }
}
