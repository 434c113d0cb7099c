/*
 * Runs queued work items one at a time for the life of the host, polling the shared background
 * queue and pausing five seconds whenever it is empty. After each item, if the queue has drained,
 * it resets the "scan_process" flag in the memory cache to false, so code reading that flag sees
 * processing as finished.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

using Scan.Application.Contracts.Services.QueueService;

namespace Scan.Application.Services.QueueService;

public class QueuedHostedService(
	IBackgroundTaskQueue taskQueue,
	IMemoryCache cache,
	ILogger<QueuedHostedService> logger
) : BackgroundService
{
	private readonly IMemoryCache _cache = cache;
	private readonly ILogger<QueuedHostedService> _logger = logger;

	public IBackgroundTaskQueue TaskQueue { get; } = taskQueue;

	protected override async Task ExecuteAsync(CancellationToken cancellationToken)
	{
		_logger.LogInformation("Queued Hosted Service is starting.");

		while (!cancellationToken.IsCancellationRequested)
		{
			var workItem = TaskQueue.Dequeue(cancellationToken);

			if (workItem is not null)
			{
				try
				{
					if (_cache.TryGetValue("scan_process", out bool scanProcess))
					{
						_logger.LogDebug($"scan_process: {scanProcess}");
					}

					await workItem(cancellationToken);
					// Skipping the delay lets the next queued item start right away.
					continue;
				}
				catch (Exception ex)
				{
					// A failing item is logged and dropped, so one error does not stop the loop.
					_logger.LogError(ex,
										$"Error occurred executing workItem.");
					continue;
				}
				finally
				{
					// Runs after both success and failure, before the continue takes effect.
					if (TaskQueue.IsEmpty())
					{
						_cache.Set("scan_process", false);
						_logger.LogDebug("reset scan_process to false");
					}
				}
			}

			// Задержка перед следующей итерацией.
			await Task.Delay(5000, cancellationToken);
		}

		_logger.LogInformation("Queued Hosted Service is stopping.");
	}
}
