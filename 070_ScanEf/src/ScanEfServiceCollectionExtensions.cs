/*
 * Registers a singleton factory that produces SQLite-backed ScanDbContext instances, whose
 * connection string combines the AppDbPath and AppDb configuration values with a password from the
 * registered database settings.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Shared.Ef.Extensions;
using Shared.Ef.Services;

namespace Scan.Ef
{
    public static class ScanEfServiceCollectionExtensions
    {
        public static void ConfigureScanEf(
            this IServiceCollection services,
            IConfiguration config
        )
        {
            services.AddDbContextFactory<ScanDbContext>(
                (sp, opt) =>
                {
                    // Resolved when the options are built, not at registration, so a missing
                    // IDbSettings only fails when the factory is first used.
                    IDbSettings settings = sp.GetRequiredService<IDbSettings>();
                    string db = DbNameExtensions.BuildConnectionString(
                        config["DbNames:AppDbPath"],
                        config["DbNames:AppDb"],
                        settings.GetPass()
                    );
                    opt.UseSqlite(db);
                },
                ServiceLifetime.Singleton
            );
        }
    }
}
