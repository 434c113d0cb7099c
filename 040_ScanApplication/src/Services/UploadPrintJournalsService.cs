/*
 * Uploads print journal files from mobile printers for one exam module. Each file is read and
 * parsed, then checked against the station settings and the module's subject and date, and each
 * rejected file gets a result with a reason. Accepted journals replace any stored journals of the
 * same module with the same computer hash inside one transaction. GetPrintJournalsAsync reads the
 * stored journals back as contract models.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Services;
using Microsoft.EntityFrameworkCore;

using Repository.Ef;

using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Scan.Domain.Shared.Contracts;
using Scan.Ef;

namespace Scan.Application.Services;

/// <summary>
/// Сервис для загрузки файлов комплектов с моб. принтеров.
/// </summary>
internal class UploadPrintJournalsService(
	ISettingsService settingsService,
	IExamModulesService examModulesService,
	IPrintJournalReader reader,
	IMapper mapper,
	IRepository<ScanDbContext> repository
) : IUploadPrintJournalsService
{
	private readonly ISettingsService _settingsService = settingsService;
	private readonly IExamModulesService _examModulesService = examModulesService;
	private readonly IPrintJournalReader _reader = reader;
	private readonly IMapper _mapper = mapper;
	private readonly IRepository<ScanDbContext> _repository = repository;

	/// <summary>
	/// Загружает файлы с моб. принтеров.
	/// </summary>
	public async Task<List<PrintJournalUploadResult>> UploadAsync(int examModuleId, List<string> filePaths)
	{
		List<PrintJournalUploadResult> result = [];
		List<Domain.Shared.Contracts.PrintJournal> journals = [];

		var station = await _settingsService.GetStationAsync();

		var em = await _examModulesService.GetExamModuleAsync(examModuleId);

		// файлы журналов, которые заданы в виде путей
		var files = filePaths.Select(path => new KeyValuePair<string, string>(Path.GetFileName(path), path)).ToList();

		foreach (var file in files)
		{
			Domain.Shared.Contracts.PrintJournal journal;
			try
			{
				// A read or parse failure, such as a missing file, is reported for that file only
				// and the loop goes on.
				journal = await _reader.ReadAsync(file.Key, File.ReadAllBytes(file.Value));
			}
			catch (Exception ex)
			{
				result.Add(new() { FileName = file.Key, Success = false, Reason = ex.Message });
				continue;
			}

			// Регион и ППЭ из журнала совпадают с настройками рабочего ППЭ
			if (journal.RegionCode != station.RegionCode || journal.StationCode != station.StationCode)
			{
				result.Add(new()
				{ FileName = file.Key, Success = false, Reason = $"Журнал другого региона/ППЭ." });
			}
			// Предмет и дата из журнала совпадают с предметом и датой в текущем модуле экзамена
			else if (journal.SubjectCode != em.SubjectCode || journal.ExamDate != em.ExamDate)
			{
				result.Add(new()
				{ FileName = file.Key, Success = false, Reason = $"Журнал другого экзамена." });
			}
			else if (journal.PrintedSetCount is 0)
			{
				result.Add(new()
				{ FileName = file.Key, Success = false, Reason = $"В журнале нет информации о напечатанных комплектах." });
			}
			else
			{
				journals.Add(journal);
			}
		}

		// Runs even when no journal was accepted; then nothing is deleted or added.
		await _repository.ExecuteAsync(async ctx =>
		{
			var tran = await ctx.Database.BeginTransactionAsync();
			try
			{
				var hashes = journals.Select(j => j.ComputerUniqueHash).ToList();

				// Deleting by computer hash first makes a re-upload from the same computer replace
				// the module's old rows instead of adding duplicates.
				await ctx.PrintJournals
					.Where(j => j.ExamModuleId == examModuleId &&
						hashes.Contains(j.ComputerUniqueHash))
					.ExecuteDeleteAsync();

				var data = _mapper.Map<List<Domain.Shared.Entities.PrintJournal>>(journals);
				// Each mapped entity is tied to the target module.
				data.ForEach(e => e.ExamModuleId = examModuleId);

				await ctx.PrintJournals.AddRangeAsync(data);
				await ctx.SaveChangesAsync();

				await tran.CommitAsync();

				// Success entries are added only after the commit, behind all rejected ones. If
				// saving throws, the transaction is disposed uncommitted and the exception leaves
				// the method.
				result.AddRange(journals.Select(j => new PrintJournalUploadResult()
				{ FileName = j.FileName, Success = true, Reason = "Журнал успешно загружен" }));
			}
			finally
			{
				if (tran is not null)
				{
					await tran.DisposeAsync();
				}
			}
		});

		return result;
	}

	public async Task<List<Contracts.Models.PrintJournal>> GetPrintJournalsAsync(int examModuleId)
	{
		// The projection is applied to the query, so only the contract model's fields are loaded.
		return await _repository.ExecuteAsync(async ctx =>
		{
			var data = ctx.PrintJournals
				.Where(j => j.ExamModuleId == examModuleId);

			return await _mapper.ProjectTo<Contracts.Models.PrintJournal>(data).ToListAsync();
		});
	}
}
