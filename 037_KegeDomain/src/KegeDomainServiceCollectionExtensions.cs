/*
 * Registers the domain services in a dependency-injection container: AutoMapper profiles from this
 * assembly, KIM reading and creation, act, journal and PDF builders, the demo KIM source and the
 * report sources. Builders and readers live once per scope, while report sources are created anew
 * on each resolution.
 */
using Kege.Domain.Reports;
using Kege.Domain.Services;
using Kege.Domain.Shared.Reports;
using Kege.Domain.Shared.Services;
using Kim.Creator;
using Kim.Creator.ReadWriteCryptoKim;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using System.Reflection;


namespace Kege.Domain
{
    public static class KegeDomainServiceCollectionExtensions
    {
        public static void ConfigureKegeDomain(this IServiceCollection services)
        {
            // The executing assembly is the one holding this code, so AutoMapper scans only the
            // profiles defined here.
            var assembly = Assembly.GetExecutingAssembly();

            services.AddAutoMapper(assembly);
            services.AddScoped<IKimReader, KimReader>();
            // TryAdd registers nothing when a creator is already registered, so an earlier
            // registration by the host takes precedence.
            services.TryAddTransient<IKimCreator, KimCreator>();
            services.TryAddTransient<ICryptoKimCreator, CryptoKimCreator>();
            services.AddScoped<ITechReadyActBuilder, TechReadyActBuilder>();
            services.AddScoped<IJournalBuilder, JournalBuilder>();
            services.AddScoped<IDemoKimSource, DemoKimSource>();
            services.AddScoped<IKegePdfBuilder, KegePdfBuilder>();

            // Reports
            services.AddTransient<IProtocol0103Source, Protocol0103Source>();
            // Transient registrations give each consumer its own report source instance.
            services.AddTransient<IProtocol0103AttachmentSource, Protocol0103AttachmentSource>();
            services.AddTransient<IProtocolAnswersSource, ProtocolAnswersSource>();
            services.AddTransient<IProtocolK01Source, ProtocolK01Source>();
            services.AddTransient<IProtocolKSource, ProtocolKSource>();
            services.AddTransient<IAudioInstructionSource, AudioInstructionSource>();
        }
    }
}
