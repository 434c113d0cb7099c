/*
 * Registers the crypto application layer with dependency injection: the AutoMapper profiles found
 * in this assembly, plus the CSP message sink and the application crypto service as singletons.
 */
using System.Reflection;
using Crypto.Application.Contracts.Services;
using Crypto.Application.Services;
using Kim.Crypto.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace Crypto.Application;

public static class CryptoServiceCollectionExtensions
{
    public static void ConfigureCrypto(this IServiceCollection services)
    {
        var executingAssembly = Assembly.GetExecutingAssembly();
        services.AddAutoMapper(executingAssembly);
        services.AddSingleton<ICspMessage, CspMessage>();

        services.AddSingleton<Contracts.Services.ICryptoService, Services.CryptoService>();
    }
}
