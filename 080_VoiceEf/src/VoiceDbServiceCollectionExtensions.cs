/*
 * Registers a SQLite-backed factory for VoiceDbContext, building the connection string from the
 * configured database path and name plus a password from IDbSettings, and a scoped generic
 * repository over that context.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Repository.Ef;
using Shared.Ef.Extensions;
using Shared.Ef.Services;

namespace Voice.Ef;

public static class VoiceDbServiceCollectionExtensions
{
    public static void ConfigureVoiceEf(this IServiceCollection services,
        IConfiguration config)
    {
        services.AddDbContextFactory<VoiceDbContext>(
            (sp, opt) =>
            {
                // Resolved from the provider inside the options callback, so IDbSettings must be
                // registered before any context is created.
                var dbSettings = sp.GetRequiredService<IDbSettings>();
                var pass = dbSettings.GetPass();
                var connStr = DbNameExtensions.BuildConnectionString(config["DbNames:AppDbPath"], config["DbNames:AppDb"], pass);

                opt.UseSqlite(connStr);
            });
        services.AddScoped<IRepository<VoiceDbContext>, Repository<VoiceDbContext>>();
    }
}
