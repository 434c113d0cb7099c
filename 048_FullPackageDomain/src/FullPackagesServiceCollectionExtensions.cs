/*
 * Registers this assembly's AutoMapper profiles, found by scanning the executing assembly, and
 * binds both package-creator interfaces to transient implementations, so each resolution gets a
 * new instance.
 */
using AutoMapper;
using Kim.Creator.FullPackages;
using Kim.Creator.Package;
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;

namespace FullPackage.Domain;

public static class FullPackagesServiceCollectionExtensions
{
    public static void ConfigureFullPackagesDomain(this IServiceCollection services)
    {
        var currentDomainAssembly = Assembly.GetExecutingAssembly();
        services.AddAutoMapper(currentDomainAssembly);

        services.AddTransient<IFullPackageCreator, FullPackageCreator>();
        services.AddTransient<IPackageCreator, PackageCreator>();
    }
}
