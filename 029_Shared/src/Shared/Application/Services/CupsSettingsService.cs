using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Shared.Application.Services;

/// <summary>
/// Before each print, has the machine-id service (UmiWebApiBaseUrl), which may read the CUPS
/// configuration, check the CUPS settings; its answer goes to the log.
/// </summary>
public class CupsSettingsService
{
    private readonly IConfiguration _config;
    private readonly ILogger<CupsSettingsService> _logger;

    public CupsSettingsService(IConfiguration config, ILogger<CupsSettingsService> logger)
    {
        _config = config;
        _logger = logger;
    }

    public async Task CheckCupsSettingsAsync()
    {
        var service = new UniqueMachineIdService.MachineIdService(_config["UmiWebApiBaseUrl"], new HttpClient());
        _logger.LogInformation($"CUPS settings: {await service.CheckCupsSettingsAsync()}");
    }
}
