/*
 * Registers a factory for SQLite-backed print contexts. The connection string is built from two
 * configuration values and a password from IDbSettings.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Shared.Ef.Extensions;
using Shared.Ef.Services;

namespace Print.Ef;

public static class PrintDbContextExtensions
{
    public static void ConfigurePrintEf(this IServiceCollection services, IConfiguration config)
    {
        services.AddDbContextFactory<PrintDbContext>((sp, opt) =>
        {
            // This is resolved inside the callback, so IDbSettings must be registered before any
            // context is created.
            var dbSettings = sp.GetRequiredService<IDbSettings>();
            var connectionString = config["DbNames:AppDbPath"]
                .BuildConnectionString(config["DbNames:AppDb"], dbSettings.GetPass());
            opt.UseSqlite(connectionString);
        });
    }
}
