/*
 * Collects entities from the exam, scanning, printing, key, audio, voice, file storage and Kege
 * domains into one context, so a single set of migrations builds one SQLite database for all of
 * them. The options come from outside the class. OnModelCreating adds a seeded checklist row, a
 * cascade from an exam module to its checklists, and a unique passport reference per module.
 */
using Microsoft.EntityFrameworkCore;
using ExamManagement.Domain.Shared.Entities;
using Scan.Domain.Shared.Entities;
using SymmetricKeys.Domain.Shared.Entities;
using Print.Domain.Shared.Entities;
using Audio.Domain.Shared.Entities;
using FileStorage.Domain.Entities;
using PrintDbo.Domain.Shared.Entities;
using Voice.Domain.Shared.Entities;
using Kege.Domain.Shared.Entities;

namespace ExamManagement.Ef.Migration;

public class MigrationExamManagementDbContext : DbContext
{
    /// <summary>
    /// The options come either from the service registration, which points at the configured
    /// database file with a password, or from the design-time factory.
    /// </summary>
    public MigrationExamManagementDbContext(DbContextOptions<MigrationExamManagementDbContext> options) : base(options) { }

    /// <summary>
    /// By EF Core convention each DbSet property name becomes its table name, so renaming a
    /// property changes the table name in the next generated migration.
    /// </summary>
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
    public DbSet<TestScan> TestScans { get; set; }
    public DbSet<TestScanning> TestScannings { get; set; }

    public DbSet<ScanMetadata> Scans { get; set; }
    public DbSet<ScanFile> ScanFiles { get; set; }
    public DbSet<OriginalScanFile> OriginalScanFiles { get; set; }
    public DbSet<ScanSession> ScanSessions { get; set; }
    public DbSet<ScanAuditoriumExam> ScanAuditoriumExams { get; set; }
    public DbSet<ScanAuditoriumExamLog> ScanAuditoriumExamLog { get; set; }

    public DbSet<ScanStatisticStatItem> ScanStatisticItems { get; set; }
    public DbSet<PrintJournal> PrintJournals { get; set; }

    public DbSet<SymmetricKey> SymmetricKeys { get; set; }
    public DbSet<KeyExchange> KeyExchanges { get; set; }
    public DbSet<KeyAuditorium> KeyAuditoriums { get; set; }

    public DbSet<TestPrint> TestPrints { get; set; }
    public DbSet<PrintKimRequest> KimPrintRequests { get; set; }

    public DbSet<KimPrint> KimPrints { get; set; }
    public DbSet<TokenCertificate> TokenCertificates { get; set; }

    public DbSet<Playback> Playbacks { get; set; }

    public DbSet<ExamProtocol> ExamProtocols { get; set; }
    public DbSet<ExamJournal> ExamJournals { get; set; }
    public DbSet<Files> Files { get; set; }

    public DbSet<Dbo2PrintRequest> Dbo2PrintRequests { get; set; }
    public DbSet<Dbo2Key> Dbo2Keys { get; set; }
    public DbSet<Dbo2Number> Dbo2Numbers { get; set; }

    public DbSet<VoiceKim> VoiceKims { get; set; }

    public DbSet<VoiceRecord> VoiceRecords { get; set; }

    public DbSet<VoiceFile> VoiceFiles { get; set; }

    public DbSet<KegeKim> KegeKims { get; set; }

    public DbSet<KegeTask> KegeTasks { get; set; }

    public DbSet<KegeAnswer> KegeAnswers { get; set; }
    public DbSet<KegeRegisteredSoftware> KegeRegisteredSoftware { get; set; }

    public DbSet<KegeProgrammingLanguage> KegeProgrammingLanguages { get; set; }

    public DbSet<KegeWorkingDirectory> KegeWorkingDirectory { get; set; }
    public DbSet<Passport> Passports { get; set; }
    public DbSet<KegeAnswerStructure> KegeAnswerStructures { get; set; }

    public DbSet<VoiceTechKim> VoiceTechKims { get; set; }

    public DbSet<KegeTechKim> KegeTechKims { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // The base configuration runs first, and the rules below are applied on top of it.
        base.OnModelCreating(modelBuilder);

        // HasData rows become part of the migrations: the row with key 1 is inserted when the
        // schema is created, and changing its values here produces an update in the next
        // migration. Its ExamModuleId is null, so it belongs to no module and the cascade below
        // never removes it.
        modelBuilder.Entity<Checklist>().HasData(new Checklist[]
        {
            new Checklist
            {
                Id = 1,
                ExamModuleId = null,
                ChecklistItemType = ExamManagement.Domain.Shared.Enums.ChecklistItemType.SysDateTimeChecked,
                Completed = false
            }
        });

        // Deleting an ExamModule also deletes its Checklist rows, both in the database and among
        // tracked entities.
        modelBuilder.Entity<Checklist>()
           .HasOne(z => z.ExamModule)
           .WithMany(z => z.Checklist)
           .OnDelete(DeleteBehavior.Cascade);

        // At most one ExamModule may refer to a given PassportId, so saving a second one fails
        // with a constraint error.
        modelBuilder.Entity<ExamModule>()
            .HasIndex(e => e.PassportId)
            .IsUnique(true);
    }
}
