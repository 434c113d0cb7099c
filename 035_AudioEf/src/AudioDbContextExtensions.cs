/*
 * Registers a singleton-lifetime factory for the audio context that configures SQLite from two
 * configuration keys plus a password from IDbSettings.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Shared.Ef.Extensions;
using Shared.Ef.Services;

namespace Audio.Ef;

public static class AudioDbContextExtensions
{
    public static void ConfigureAudioEf(this IServiceCollection services, IConfiguration config)
    {
        services.AddDbContextFactory<AudioDbContext>((sp, opt) =>
        {
            // IDbSettings must be registered, or GetRequiredService throws when options are first
            // built.
            var ds = sp.GetRequiredService<IDbSettings>();
            string cs = config["DbNames:AppDbPath"].BuildConnectionString(config["DbNames:AppDb"], ds.GetPass());
            opt.UseSqlite(cs);
        }, ServiceLifetime.Singleton);
    }
}
