/*
 * Adds the print domain services to dependency injection, with KimReader registered as a transient
 * IKimReader.
 */
using Microsoft.Extensions.DependencyInjection;
using Print.Domain.Services;
using Print.Domain.Shared.Services;


namespace Print.Domain;

public static class PrintDomainServiceCollectionExtensions
{
    public static void ConfigurePrintDomain(this IServiceCollection services)
    {
        services.AddTransient<IKimReader, KimReader>();
    }
}
