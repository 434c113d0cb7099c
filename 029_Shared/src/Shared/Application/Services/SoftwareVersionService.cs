/*
 * Reports the application's display name from configuration, paired with the entry assembly's
 * version.
 */
using System.Reflection;
using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;

namespace Shared.Application.Services;

internal class SoftwareVersionService : ISoftwareVersionService
{
    private readonly IConfigurationService _configService;

    public SoftwareVersionService(IConfigurationService configService)
    {
        _configService = configService;
    }

    public AppVersion Get()
    {
        // The null-forgiving operators mean a missing entry assembly or assembly version throws
        // NullReferenceException here instead of returning null.
        var version = Assembly.GetEntryAssembly()!.GetName().Version!.ToString();
        return new AppVersion
        {
            AppName = _configService.AppDisplayName, Version = version
        };
    }
}
