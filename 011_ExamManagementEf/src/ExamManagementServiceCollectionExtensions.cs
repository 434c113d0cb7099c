/*
 * Registers a SQLite database context factory and the backup service, building the connection
 * string from configuration and the password supplied by IDbSettings.
 */
using ExamManagement.Ef.Services;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

using Shared.Ef.Extensions;
using Shared.Ef.Services;

namespace ExamManagement.Ef;

public static class ExamManagementServiceCollectionExtensions
{
  public static void ConfigureExamManagementEf(this IServiceCollection services, IConfiguration config)
  {
    // The factory is registered as a singleton, so a single set of options built by this lambda,
    // including the password lookup, serves every context it creates.
    services.AddDbContextFactory<ExamManagementDbContext>((sp, opt) =>
    {
      var dbSettingsService = sp.GetRequiredService<IDbSettings>();
      var connString = config["DbNames:AppDbPath"]
                          .BuildConnectionString(config["DbNames:AppDb"], dbSettingsService.GetPass());
      opt.UseSqlite(connString);
    }, ServiceLifetime.Singleton);

    services.AddSingleton<IDbBackup, DbBackup>();
  }
}
