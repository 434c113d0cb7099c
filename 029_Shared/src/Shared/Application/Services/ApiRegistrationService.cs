/*
 * Keeps a runtime map from API keys to base URLs in the shared memory cache and logs each
 * registration and lookup. RegisterApi must run for a key before GetBaseUrl can resolve it.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Shared.Application.Contracts.Services;

namespace Shared.Application.Services;

class ApiRegistrationService : IApiRegistrationService
{
    private readonly IMemoryCache _cache;
    private readonly ILogger<ApiRegistrationService> _logger;

    public ApiRegistrationService(IMemoryCache cache, ILogger<ApiRegistrationService> logger)
    {
        _cache = cache;
        _logger = logger;
    }

    public void RegisterApi(string apiKey, string apiBaseUrl)
    {
        _logger.LogInformation($"register api {apiKey} by address {apiBaseUrl}.");
        // The entry is stored without expiration options, so a later registration under the same
        // key overwrites the earlier address.
        _cache.Set(apiKey, apiBaseUrl);
    }

    public string GetBaseUrl(string apiKey)
    {
        if (!_cache.TryGetValue(apiKey, out var url))
        {
            _logger.LogWarning($"base url for {apiKey} api not found.");
            return null;
        }

        _logger.LogInformation($"get {apiKey} api base url: {url}.");
        return url as string;
    }
}
