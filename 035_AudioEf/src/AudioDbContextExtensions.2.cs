/*
 * Registers a factory for the audio context that uses SQLite, with a connection string built from
 * the configured path, the database name and a password taken from the injected database settings.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Shared.Ef.Services;
using Microsoft.Extensions.DependencyInjection;
using Shared.Ef.Extensions;


namespace Audio.Ef;

public static class AudioDbContextExtensions
{
    public static void ConfigureAudioEf(this IServiceCollection services, IConfiguration config)
    {
        services.AddDbContextFactory<AudioDbContext>((sp, opt) =>
        {
            // IDbSettings must be registered in the container, since GetRequiredService throws
            // when it is absent.
            var dbS = sp.GetRequiredService<IDbSettings>();
            // The configuration indexer returns null for a missing key.
            var path = config["DbNames:AppDbPath"];
            var dbName = config["DbNames:AppDb"];
            var conStr = path.BuildConnectionString(dbName, dbS.GetPass());
            opt.UseSqlite(conStr);
        });
    }

}
