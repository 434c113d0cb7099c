/*
 * Applies pending EF Core migrations for a migration-specific DbContext resolved from a fresh
 * async DI scope, logging start, completion and any failure. Exceptions are logged and not
 * rethrown, so the call finishes normally even when migration fails.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace ExamManagement.Ef.Migration;

internal class ExamManagementMigrationService
{
    private readonly ILogger<ExamManagementMigrationService> _logger;
    private readonly IServiceProvider _serviceProvider;

    public ExamManagementMigrationService(
        IServiceProvider serviceProvider,
        ILogger<ExamManagementMigrationService> logger)
    {
        _serviceProvider = serviceProvider;
        _logger = logger;
    }

    public async Task MigrateAsync()
    {
        _logger.LogInformation("begin db migration");

        try
        {
            // The context gets its own scope, and both are disposed when the method exits.
            await using var serviceScope = _serviceProvider.CreateAsyncScope();
            await using var ctx = serviceScope.ServiceProvider.GetService<MigrationExamManagementDbContext>();
            // If the context is not registered, GetService returns null and the resulting
            // exception is logged below.
            await ctx!.Database.MigrateAsync();

            _logger.LogInformation("db migration completed");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "db migration error");
        }
    }
}
