using System.Collections.Concurrent;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Primitives;
using Shared.Application.Contracts.Services;

namespace Shared.Application.Services;

public class CacheScopeManager : ICacheScopeManager
{
    private readonly ConcurrentDictionary<string, CancellationTokenSource> _scopes = new();

    public MemoryCacheEntryOptions CreateOptions(string scopeKey)
    {
        var tokenSource = _scopes.GetOrAdd(scopeKey, _ => new CancellationTokenSource());
        var options = new MemoryCacheEntryOptions();
        options.AddExpirationToken(new CancellationChangeToken(tokenSource.Token));
        return options;
    }

    public void Invalidate(string scopeKey)
    {
        if (_scopes.TryRemove(scopeKey, out var tokenSource))
        {
            tokenSource.Cancel();
            tokenSource.Dispose();
        }
    }
}
