using System;
using Shared.Ef.Extensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;

namespace ExamManagement.Ef.Migration;

public static class ExamManagementEfMigrationServiceCollectionExtensions
{
    public static void ConfigureExamManagementDbMigration(this IServiceCollection services, IConfiguration config, string pass)
    {
        // Both the path and the database name come from configuration, so a missing key there
        // reaches BuildConnectionString as null.
        var conStr = config["DbNames:AppDbPath"].BuildConnectionString(config["DbNames:AppDb"], pass);
        services.AddDbContext<MigrationExamManagementDbContext>(opt => opt.UseSqlite(conStr));
        services.AddTransient<ExamManagementMigrationService>();
    }

    public static async Task UseExamManagementDbMigration(this IServiceProvider serviceProvider)
    {
        // Throws if ConfigureExamManagementDbMigration was not called on the service collection
        // first.
        await serviceProvider.GetRequiredService<ExamManagementMigrationService>().MigrateAsync();
    }
}
