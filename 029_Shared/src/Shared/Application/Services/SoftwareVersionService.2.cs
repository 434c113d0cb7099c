/*
 * Builds an AppVersion from the configured display name and the entry assembly's version string.
 */
using System;
using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;

namespace Shared.Application.Services
{
    class SoftwareVersionService : ISoftwareVersionService
    {
        private readonly IConfigurationService _configService;

        public SoftwareVersionService(IConfigurationService configService)
        {
            _configService = configService;
        }

        public AppVersion Get()
        {
            // The version is read from the entry executable, not this library, and ToString
            // renders all four parts, such as 1.2.0.0.
            var version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
            return new AppVersion()
            {
                AppName = _configService.AppDisplayName,
                Version = version,
            };
             
        }
    }
}
