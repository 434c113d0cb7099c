using Kim.Crypto.Infrastructure;
using Microsoft.Extensions.DependencyInjection;

namespace Crypto.Application.Gost;

public static class CryptoGostServiceCollectionExtensions
{
    /// <summary>
    /// The crypto services over the GOST provider of Kim.Crypto (its key containers stand for the tokens).
    /// </summary>
    public static void ConfigureCryptoGost(this IServiceCollection services)
    {
        services.ConfigureCrypto();
        services.AddSingleton<Kim.Crypto.Interfaces.ICryptoService, GostCryptoService>();
        services.AddSingleton<ICheckTokenService, CheckTokenService>();
    }
}
