/*
 * CreateOptions builds cache entry options for a scope key; Invalidate takes the same key.
 */
using Microsoft.Extensions.Caching.Memory;

namespace Shared.Application.Contracts.Services;

public interface ICacheScopeManager
{
    MemoryCacheEntryOptions CreateOptions(string scopeKey);

    void Invalidate(string scopeKey);
}
