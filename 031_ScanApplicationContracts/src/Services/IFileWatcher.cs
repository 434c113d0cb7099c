/*
 * Watches a directory for files matching a search pattern and hands each path to an async callback
 * until cancelled; it also offers flush and stop operations.
 */
namespace Scan.Application.Contracts.Services;

public interface IFileWatcher
{
    void StartWatch(string directory, string searchPattern, Func<string, Task> callback,
        CancellationToken cancellationToken);
    Task FlushAsync();
    Task StopAsync();
}
