/*
 * Registers the AutoMapper profiles found in this assembly and binds IFullPackageService to
 * FullPackageService as transient, so every resolution creates a new instance.
 */
using System.Reflection;
using FullPackage.Domain.Ege.Services;
using FullPackage.Domain.Shared.Services;
using Microsoft.Extensions.DependencyInjection;

namespace FullPackage.Domain.Ege;
public static class FullPackagesServiceCollectionExtensions
{
    public static void ConfigureFullPackagesDomainEge(this IServiceCollection services)
    {
        var assembly = Assembly.GetExecutingAssembly();
        services.AddAutoMapper(assembly);
        services.AddTransient<IFullPackageService, FullPackageService>();
    }
}
