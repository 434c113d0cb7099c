/*
 * Contract for a session-bound work queue. Cancellable delegates are enqueued per session and
 * consumed through a ChannelReader, with start, complete, cancel and wait members.
 */
using System.Threading.Channels;
using Scan.Application.Contracts.Models;

namespace Scan.Application.Contracts.Services.QueueService
{
    public interface IScanQueue
    {
        CancellationToken Token { get; }
        ChannelReader<ScanQueueItem> Reader { get; }

        void Start(int scanSessionId);

        ValueTask EnqueueAsync(int scanSessionId, Func<CancellationToken, Task> workItem);

        void Complete();

        void Cancel();

        Task WaitForCompletionAsync();

        /// <summary>
        /// Waits with the caller's own token, separate from the queue's Token property.
        /// </summary>
        Task<int> WaitForNextStartAsync(CancellationToken cancellationToken);


        void SetCompleted();
    }
}
