/*
 * Registers a context factory so consumers can create short-lived context instances on demand,
 * each configured for SQLite.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Shared.Ef.Extensions;
using Shared.Ef.Services;

namespace SymmetricKeys.Ef;

public static class SymmetricKeysEfServiceCollectionExtensions
{
    public static void ConfigureSymmetricKeysEf(this IServiceCollection services, IConfiguration config)
    {
        services.AddDbContextFactory<SymmetricKeysDbContext>((sp, opt) =>
        {
            // Settings are resolved inside the options callback, so IDbSettings must be registered
            // before the factory builds options. The database path and name come from
            // configuration, and the password comes from the settings.
            var dbConfigurations = sp.GetRequiredService<IDbSettings>();
            var connectionString = config["DbNames:AppDbPath"].BuildConnectionString(config["DbNames:AppDb"], dbConfigurations.GetPass());
            opt.UseSqlite(connectionString);
        });

    }
}
