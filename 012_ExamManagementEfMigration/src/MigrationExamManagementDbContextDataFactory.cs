/*
 * Lets the EF Core tools build the context at design time, when migrations are added, using a
 * fixed SQLite file instead of configuration.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.Configuration;
using Shared.Ef.Extensions;

namespace ExamManagement.Ef.Migration;

public class MigrationExamManagementDbContextDataFactory : IDesignTimeDbContextFactory<MigrationExamManagementDbContext>
{
    public MigrationExamManagementDbContext CreateDbContext(string[] args)
    {
        // The path is relative, so it is resolved against the tool's working directory, and no
        // password is set.
        var conStr = "Data Source=ExamManagement.db";
        var b = new DbContextOptionsBuilder<MigrationExamManagementDbContext>();
        b.UseSqlite(conStr);
        return new MigrationExamManagementDbContext(b.Options);
    }
}
