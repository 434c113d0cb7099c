/*
 * Registers four service mappings on the given IServiceCollection so that consumers resolve them
 * by interface.
 */
using Microsoft.Extensions.DependencyInjection;
using Audio.Domain.Ege.Services;
using Audio.Domain.Shared.Services;
using Kim.Creator;
using Kim.Creator.ReadWriteCryptoKim;

namespace Audio.Domain.Ege;

public static class AudioDomainServiceCollectionExtensions
{
    public static void ConfigureAudioDomainEge(this IServiceCollection services)
    {
        services.AddTransient<ITestOggSource, TestOggSource>();
        services.AddTransient<IKimReader, KimReader>();
        // Both creators are singletons, so each resolution shares one instance, unlike the
        // transient source and reader above.
        services.AddSingleton<IKimCreator, KimCreator>();
        services.AddSingleton<ICryptoKimCreator, CryptoKimCreator>();
    }
}
