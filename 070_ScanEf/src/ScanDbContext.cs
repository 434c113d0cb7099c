/*
 * Exposes the scan application's tables as Entity Framework Core sets, mixing scanning entities
 * with exam-management entities such as stations, exams and auditoriums. The provider and
 * connection come only through the injected options, so the context holds no database settings of
 * its own.
 */
using ExamManagement.Domain.Shared.Entities;
using Microsoft.EntityFrameworkCore;
using Scan.Domain.Shared.Entities;

namespace Scan.Ef;

public class ScanDbContext : DbContext
{
    /// <summary>
    /// The options come from the factory registration, which sets up SQLite; this class adds no
    /// configuration of its own.
    /// </summary>
    public ScanDbContext(DbContextOptions<ScanDbContext> options)
        : base(options)
    {
    }

    public DbSet<Station> Stations { get; set; }

    public DbSet<Exam> Exams { get; set; }

    public DbSet<ExamModule> ExamModules { get; set; }

    public DbSet<Auditorium> Auditoriums { get; set; }

    public DbSet<ScanAuditoriumExam> ScanAuditoriumExams { get; set; }

    public DbSet<ScanAuditoriumExamLog> ScanAuditoriumExamLog { get; set; }

    public DbSet<ScanMetadata> Scans { get; set; }

    public DbSet<TestScan> TestScans { get; set; }

    public DbSet<TestScanning> TestScannings { get; set; }

    public DbSet<ScanFile> ScanFiles { get; set; }

    public DbSet<OriginalScanFile> OriginalScanFiles { get; set; }

    public DbSet<ScanSession> ScanSessions { get; set; }

    public DbSet<ScanStatisticStatItem> ScanStatisticItems { get; set; }

    public DbSet<PrintJournal> PrintJournals { get; set; }
}

internal static class ScanDbSeedExtensions
{
    public static void Seed(this ModelBuilder modelBuilder)
    { }
}
