/*
 * Groups memory-cache entries into named scopes so that a whole scope can be expired at once.
 * Entries built with CreateOptions carry a token from the scope's cancellation source, and
 * Invalidate cancels that source to expire them together.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Primitives;
using Shared.Application.Contracts.Services;

namespace Shared.Application.Services;

public class CacheScopeManager : ICacheScopeManager
{
    private readonly ConcurrentDictionary<string, CancellationTokenSource> _scopes = new();
    private readonly object _sync = new();

    public MemoryCacheEntryOptions CreateOptions(string scopeKey)
    {
        CancellationToken token;
        lock (_sync)
        {
            // The token is read under the same lock as Invalidate, so it never comes from a source
            // that is being cancelled and disposed. After an invalidation, the next call starts
            // the scope over with a fresh source.
            var tokenSource = _scopes.GetOrAdd(scopeKey, _ => new CancellationTokenSource());
            token = tokenSource.Token;
        }
        var options = new MemoryCacheEntryOptions();
        options.AddExpirationToken(new CancellationChangeToken(token));
        return options;
    }

    public void Invalidate(string scopeKey)
    {
        lock (_sync)
        {
            if (_scopes.TryRemove(scopeKey, out var tokenSource))
            {
                tokenSource.Cancel();
                tokenSource.Dispose();
            }
        }
    }
}
