/*
 * Defines the EF Core context for exam and voice data, exposing one DbSet per entity type; only
 * VoiceFile receives an explicit mapping configuration.
 */
using ExamManagement.Domain.Shared.Entities;
using Microsoft.EntityFrameworkCore;
using Voice.Domain.Shared.DbContextConfigurations;
using Voice.Domain.Shared.Entities;


namespace Voice.Ef
{
    public class VoiceDbContext : DbContext
    {
        public VoiceDbContext(DbContextOptions<VoiceDbContext> options) : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Entities without a configuration class here have their keys and columns mapped by EF
            // Core conventions.
            modelBuilder.ApplyConfiguration(new VoiceFileConfiguration());
        }

        //==================External states======================================
        public DbSet<Exam> Exams { get; set; } = null!;
        public DbSet<ExamModule> ExamModules { get; set; }= null!;

        /// <summary>
        /// The null! initializers suppress nullable warnings; EF Core assigns each DbSet property
        /// when the context is constructed.
        /// </summary>
        public DbSet<VoiceKim> VoiceKims { get; set; } = null!;
        public DbSet<VoiceRecord> VoiceRecords { get; set; } = null!;
        public DbSet<VoiceFile> VoiceFiles { get; set; } = null!;
        public DbSet<VoiceTechKim> VoiceTechKims { get; set; } = null!;
    }
}
