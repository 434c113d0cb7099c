/*
 * Queues an async work item, tagged with its scan session, whose delegate takes a
 * CancellationToken; as a record it compares by session id and delegate.
 */
namespace Scan.Application.Contracts.Models;

public record ScanQueueItem(int ScanSessionId, Func<CancellationToken, Task> WorkItem);
