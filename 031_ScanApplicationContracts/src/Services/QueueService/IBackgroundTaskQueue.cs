/*
 * Queue of asynchronous work items that take a cancellation token; Dequeue's nullable return means
 * callers must handle receiving no item.
 */
namespace Scan.Application.Contracts.Services.QueueService;

public interface IBackgroundTaskQueue
{
    void QueueBackgroundWorkItem(Func<CancellationToken, Task> workItem);

    Func<CancellationToken, Task>? Dequeue(CancellationToken cancellationToken);

    bool IsEmpty();
}
