/*
 * Registers a singleton factory for the SQLite-backed context, building its connection string from
 * configuration and a password taken from the service provider.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Shared.Ef.Extensions;
using Shared.Ef.Services;

namespace PrintDbo.Ef;

public static class PrintDboEfServiceCollectionExtensions
{
  public static void ConfigurePrintDboEf(this IServiceCollection services, IConfiguration config)
  {
    services.AddDbContextFactory<PrintDboContext>(
      (sp, opt) =>
      {
        // This is resolved when options are built, so IDbSettings must be registered before the
        // first context is created.
        var dbSettings = sp.GetRequiredService<IDbSettings>();

        var cs = DbNameExtensions.BuildConnectionString(
          config["DbNames:AppDbPath"],
          config["DbNames:AppDb"],
          dbSettings.GetPass());
        opt.UseSqlite(cs);
      }, lifetime: ServiceLifetime.Singleton);
  }
}
