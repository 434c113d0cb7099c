/*
 * Defines the Entity Framework Core model for the exam management database. Each DbSet property
 * exposes one entity table, and the model builder adds a single rule on top of the conventions.
 */
using ExamManagement.Domain.Shared.Entities;

using Microsoft.EntityFrameworkCore;

namespace ExamManagement.Ef;

public class ExamManagementDbContext : DbContext
{
  public ExamManagementDbContext(DbContextOptions<ExamManagementDbContext> options) : base(options)
  {
  }

  protected override void OnModelCreating(ModelBuilder modelBuilder)
  {
    // Makes PassportId unique across exam modules, so saving a second module with a PassportId
    // already in use fails at the database level.
    modelBuilder.Entity<ExamModule>()
            .HasIndex(e => e.PassportId)
            .IsUnique();
  }

  public DbSet<ComputerUniqueHash> ComputerUniqueHash { get; set; }
  public DbSet<Station> Stations { get; set; }
  public DbSet<CertificatePackage> CertificatePackages { get; set; }
  public DbSet<TokenFile> Tokens { get; set; }
  public DbSet<Certificate> Certificates { get; set; }
  public DbSet<InternetPackage> InternetPackages { get; set; }
  public DbSet<Exam> Exams { get; set; }
  public DbSet<ExamModule> ExamModules { get; set; }
  public DbSet<Auditorium> Auditoriums { get; set; }
  public DbSet<Checklist> Checklists { get; set; }
  public DbSet<Equipment> Equipments { get; set; }

  public DbSet<TokenCertificate> TokenCertificates { get; set; }
  public DbSet<ExamProtocol> ExamProtocols { get; set; }
  public DbSet<ExamJournal> ExamJournals { get; set; }
  public DbSet<Passport> Passports { get; set; }
}
