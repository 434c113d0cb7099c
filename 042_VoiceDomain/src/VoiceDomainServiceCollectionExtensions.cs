/*
 * Registers the voice domain's services with dependency injection and adds AutoMapper profiles
 * found in this assembly. Most services are scoped, so each scope gets fresh instances and
 * AudioEncoder repeats its ffmpeg permission step per scope. The two creator services are
 * singletons shared by all scopes. Dependencies such as IConfiguration, IFileSaver, IMemoryCache
 * and ICacheScopeManager must be registered elsewhere for these services to resolve.
 */
using Kim.Creator;
using Kim.Creator.ReadWriteCryptoKim;
using Microsoft.Extensions.DependencyInjection;
using Voice.Domain.Services;
using Voice.Domain.Services.ReportBuilders;
using Voice.Domain.Shared.Services;
using ITechReadyActBuilder = Voice.Domain.Shared.Services.ReportBuilders.ITechReadyActBuilder;
using IJournalBuilder = Voice.Domain.Shared.Services.ReportBuilders.IJournalBuilder;

namespace Voice.Domain;

public static class VoiceDomainServiceCollectionExtensions
{
    public static void ConfigureVoiceDomain(this IServiceCollection services)
    {
        var assembly = typeof(VoiceDomainServiceCollectionExtensions).Assembly;

        services.AddAutoMapper(assembly);
        
        services.AddScoped<IBackgroundMelodySource, BackgroundMelodySource>();
        services.AddScoped<ISoundAccompanimentSource, SoundAccompanimentSource>();
        services.AddScoped<ITextResourceSource, TextResourceSource>();
        services.AddScoped<ITestVoiceSource, TestVoiceSource>();
        services.AddScoped<IKimReader, KimReader>();
        services.AddSingleton<IKimCreator, KimCreator>();
        services.AddSingleton<ICryptoKimCreator, CryptoKimCreator>();
        services.AddScoped<ITechKimReader, TechKimReader>();
        services.AddScoped<IAudioEncoder, AudioEncoder>();
        services.AddScoped<IAudioDecoder, AudioDecoder>();
        // Open-generic registrations let any IHeaderCryptoService<T> resolve to
        // HeaderCryptoService<T>, which receives the matching HeaderXmlSerializer<T>.
        services.AddScoped(typeof(IHeaderCryptoService<>), typeof(HeaderCryptoService<>));
        services.AddScoped(typeof(IHeaderSerializer<>), typeof(HeaderXmlSerializer<>));
        services.AddScoped<ITechReadyActBuilder, TechReadyActBuilder>();
        services.AddScoped<IJournalBuilder, JournalBuilder>();
        services.AddScoped<IVoicePdfBuilder, VoicePdfBuilder>();
        services.AddScoped<IVoiceApiLogItemParser, VoiceApiLogItemParser>();
    }
}
