/*
 * Registers the symmetric-key application, domain and Entity Framework services into one service
 * collection in a single call, and passes the configuration only to the Entity Framework step.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;

namespace SymmetricKeys.Application.Melrilor
{
    public static class SymmetricKeysServiceCollectionExtensions
    {
        /// <summary>
        /// Calls three registration helpers in turn. It returns void, so unlike typical
        /// service-collection extensions, further registrations cannot be chained onto it.
        /// </summary>
        public static void ConfigureSymmetricKeysEge(this IServiceCollection services, IConfiguration config)
        {
            SymmetricKeys.Application.SymmetricKeysServiceCollectionExtensions.ConfigureSymmetricKeys(services);
            SymmetricKeys.Domain.SymmetricKeysServiceCollectionExtensions.ConfigureSymmetricKeysDomain(services);
            SymmetricKeys.Ef.SymmetricKeysEfServiceCollectionExtensions.ConfigureSymmetricKeysEf(services, config);
        }
    }
}
