/*
 * Registers the fixed export folder setting so that callers resolving IVoiceExportSettings receive
 * VoiceExportSettings.
 */
using Microsoft.Extensions.DependencyInjection;
using Voice.Application.Contracts.Services;
using Voice.Application.Ege.Services;

namespace Voice.Application.Ege;

/// <summary>
/// 服务注册
/// </summary>
public static class VoiceApplicationEgeServiceCollectionExtensions
{
    public static void ConfigureVoiceApplicationEge(this IServiceCollection services)
    {
        // The scoped lifetime gives one instance per service scope.
        services.AddScoped<IVoiceExportSettings, VoiceExportSettings>();
    }
}
