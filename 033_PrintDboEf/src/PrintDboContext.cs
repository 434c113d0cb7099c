/*
 * An Entity Framework Core context exposing three entity sets for print requests, keys and
 * numbers.
 */
using Microsoft.EntityFrameworkCore;
using PrintDbo.Domain.Shared.Entities;

namespace PrintDbo.Ef;

public class PrintDboContext : DbContext
{
  /// <summary>
  /// The provider and connection come entirely from the injected options.
  /// </summary>
  public PrintDboContext(DbContextOptions<PrintDboContext> options) : base(options)
  {
  }

  public DbSet<Dbo2PrintRequest> Dbo2PrintRequests { get; set; }

  public DbSet<Dbo2Key> Dbo2Keys { get; set; }

  public DbSet<Dbo2Number> Dbo2Numbers { get; set; }
}
