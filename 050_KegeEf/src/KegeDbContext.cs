/*
 * Maps the exam data to Entity Framework Core as eight entity sets, with one explicit rule linking
 * each programming language row to its registered software row through SoftwareId.
 */
using Kege.Domain.Shared.Entities;
using Microsoft.EntityFrameworkCore;

namespace Kege.Ef;

public class KegeDbContext: DbContext
{
	/// <summary>
	/// Options come from the factory registered in ConfigureKegeEf, which selects the SQLite
	/// provider.
	/// </summary>
	public KegeDbContext(DbContextOptions<KegeDbContext> options) : base(options)
	{
	}

	protected override void OnModelCreating(ModelBuilder modelBuilder)
	{
		// Deleting a registered software row also deletes its programming language rows.
		modelBuilder.Entity<KegeProgrammingLanguage>()
			.HasOne(p => p.KegeRegisteredSoftware)
			.WithMany(k => k.ProgrammingLanguages)
			.HasForeignKey(p => p.SoftwareId)
			.OnDelete(DeleteBehavior.Cascade);
	}

	public DbSet<KegeKim> KegeKims { get; set; }
	public DbSet<KegeTask> KegeTasks { get; set; }
	public DbSet<KegeAnswer> KegeAnswers { get; set; }
	public DbSet<KegeRegisteredSoftware> KegeRegisteredSoftware { get; set; }
	public DbSet<KegeProgrammingLanguage> KegeProgrammingLanguages { get; set; }
	public DbSet<KegeWorkingDirectory> KegeWorkingDirectory { get; set; }
	public DbSet<KegeAnswerStructure> KegeAnswerStructures { get; set; }
	public DbSet<KegeTechKim> KegeTechKims { get; set; }
}
