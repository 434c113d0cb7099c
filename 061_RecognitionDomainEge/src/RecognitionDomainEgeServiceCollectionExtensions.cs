/*
 * Registers the EGE recognition services in a dependency-injection container, binding each shared
 * interface to its local implementation as a singleton, so one instance serves every resolve.
 */
using Microsoft.Extensions.DependencyInjection;
using Recognition.Domain.Shared.Services;
using Recognition.Domain.Ege.Services;

using Recognition.Domain.Services;

namespace Recognition.Domain.Ege
{
    public static class RecognitionDomainEgeServiceCollectionExtensions
    {
        /// <summary>
        /// Call once at startup; a second call adds duplicate registrations of each service.
        /// </summary>
        public static void ConfigureRecognitionDomainEge(this IServiceCollection services)
        {
            services.AddSingleton<ITemplateMappingsSource, TemplateMappingsSource>();
            services.AddSingleton<IRecognitionSettings, RecognitionSettings>();
            services.AddSingleton<IReferencePointConfigService, ReferencePointConfigService>();
            services.AddSingleton<IReferencePointService, ReferencePointService>();
        }
    }
}
