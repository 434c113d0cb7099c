/*
 * Adds the export settings implementation to a service collection for dependency injection.
 */
using Microsoft.Extensions.DependencyInjection;
using Voice.Application.Contracts.Services;
using Voice.Application.Ege.Services;

namespace Voice.Application.Ege;

public static class VoiceApplicationEgeServiceCollectionExtensions
{
    public static void ConfigureVoiceApplicationEge(this IServiceCollection services)
    {
        // Scoped lifetime gives one instance per DI scope, resolved through the interface.
        services.AddScoped<IVoiceExportSettings, VoiceExportSettings>();
    }
}
