using System;
using Shared.Ef.Extensions;
using Shared.Ef.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;

namespace ExamManagement.Ef.Migration;

public static class ExamManagementEfMigrationServiceCollectionExtensions
{
    public static void ConfigureExamManagementDbMigration(this IServiceCollection services, IConfiguration config)
    {
        // Both the path and the database name come from configuration, so a missing key there
        // reaches BuildConnectionString as null. The password is the one IDbSettings gives.
        services.AddDbContext<MigrationExamManagementDbContext>((sp, opt) => opt.UseSqlite(config["DbNames:AppDbPath"]
            .BuildConnectionString(config["DbNames:AppDb"], sp.GetRequiredService<IDbSettings>().GetPass())));
        services.AddTransient<ExamManagementMigrationService>();
    }

    public static async Task UseExamManagementDbMigration(this IServiceProvider serviceProvider)
    {
        // Throws if ConfigureExamManagementDbMigration was not called on the service collection
        // first.
        await serviceProvider.GetRequiredService<ExamManagementMigrationService>().MigrateAsync();
    }
}
