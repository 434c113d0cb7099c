/*
 * Entity Framework Core context with three tables of print records. Its provider and connection
 * come from options supplied through dependency injection.
 */
using Microsoft.EntityFrameworkCore;
using Print.Domain.Shared.Entities;
using Shared.Ef.Extensions;
using Shared.Ef.Services;

namespace Print.Ef;

public class PrintDbContext : DbContext
{
    public PrintDbContext(DbContextOptions<PrintDbContext> options) : base(options)
    {
    }

    public DbSet<TestPrint> TestPrints { get; set; }
    public DbSet<PrintKimRequest> KimPrintRequests { get; set; }
    public DbSet<KimPrint> KimPrints { get; set; }
}
