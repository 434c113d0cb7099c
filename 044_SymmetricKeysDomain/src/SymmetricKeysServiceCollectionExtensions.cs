/*
 * Registers the domain for dependency injection: AutoMapper is set up by scanning this assembly
 * for profiles, and each request for ISymmetricKeyService gets a new SymmetricKeyService.
 */
using Microsoft.Extensions.DependencyInjection;
using SymmetricKeys.Domain.Services;
using SymmetricKeys.Domain.Shared.Services;
using System.Reflection;

namespace SymmetricKeys.Domain;

public static class SymmetricKeysServiceCollectionExtensions
{
    public static void ConfigureSymmetricKeysDomain(this IServiceCollection services)
    {
        var assembly = Assembly.GetExecutingAssembly();

        services.AddAutoMapper(assembly);
        services.AddTransient<ISymmetricKeyService, SymmetricKeyService>();
    }
}
