/*
 * Registers the audio services on one service collection by calling three existing registration
 * extensions in turn, passing configuration to two of them.
 */
using Audio.Application;
using Audio.Domain.Ege;
using Audio.Ef;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Audio.Application.Ege;

public static class AudioServiceCollectionExtensions {
    /// <summary>
    /// Returns void, so it cannot be chained with other registration calls.
    /// </summary>
    public static void ConfigureAudioEge(this IServiceCollection services, IConfiguration config) {
        services.ConfigureAudioDomainEge();
        services.ConfigureAudio(config);
        services.ConfigureAudioEf(config);
    }
}
