/*
 * Holds background work items in a thread-safe first-in, first-out queue. Producers enqueue
 * delegates, and a consumer polls for them one at a time without blocking.
 */
using Scan.Application.Contracts.Services.QueueService;

using System.Collections.Concurrent;

namespace Scan.Application.Services.QueueService
{
	public class BackgroundTaskQueue : IBackgroundTaskQueue
	{
		private readonly ConcurrentQueue<Func<CancellationToken, Task>> _workItems = new ConcurrentQueue<Func<CancellationToken, Task>>();

		public void QueueBackgroundWorkItem(Func<CancellationToken, Task> workItem)
		{
			if (workItem == null)
			{
				throw new ArgumentNullException(nameof(workItem));
			}

			_workItems.Enqueue(workItem);
		}

		public Func<CancellationToken, Task>? Dequeue(CancellationToken cancellationToken)
		{
			// Returns null at once when the queue is empty, so a consumer has to poll and wait on
			// its own.
			return _workItems.TryDequeue(out var workItem)
				? workItem
				: null;
		}

		public bool IsEmpty() => _workItems.IsEmpty;
	}
}
