/*
 * Defines an Entity Framework Core context with three entity sets and registers a factory that
 * opens it on SQLite, using a connection string built from configuration and a password from
 * IDbSettings.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Print.Domain.Shared.Entities;
using Shared.Ef.Extensions;
using Shared.Ef.Services;

namespace Print.Ef;

#region Using

#endregion

public class PrintDbContext : DbContext
{
    public PrintDbContext(DbContextOptions<PrintDbContext> options) : base(options) { }
    
    #region DbSets

    public DbSet<TestPrint> TestPrints { get; set; }
    public DbSet<PrintKimRequest> KimPrintRequests { get; set; }
    public DbSet<KimPrint> KimPrints { get; set; } 

    #endregion
}

public static class PrintDbContextExtensions
{
    public static void ConfigurePrintEf(this IServiceCollection services, IConfiguration config)
    {
        // With singleton lifetime, callers get a factory and create their own contexts from it
        // instead of having one injected.
        services.AddDbContextFactory<PrintDbContext>(
            (sp, opt) =>
            {
                // This is resolved inside the options callback, so IDbSettings must also be
                // registered in the container.
                var settings = sp.GetRequiredService<IDbSettings>();
                var connectionString = DbNameExtensions.BuildConnectionString(
                    config["DbNames:AppDbPath"]!,
                    config["DbNames:AppDb"]!,
                    settings.GetPass());

                opt.UseSqlite(connectionString);
            }, ServiceLifetime.Singleton);
    }
}
