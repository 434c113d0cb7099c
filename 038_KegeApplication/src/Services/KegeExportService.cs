/*
 * Lists and saves the KIMs of an exam module that have a start date. The list gives each KIM's
 * numbers, answer hash and counts. The save builds an ExamInfo from the station, module and
 * auditorium, writes one encrypted file per KIM through IFileSaver, and then records the save
 * time, file name and size on each KIM. Both paths read KIMs through GetStartedKimsAsync, which
 * loads tasks and answers in a fixed order.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Services;
using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Services;
using Kege.Domain.Shared.Entities;
using Kege.Domain.Shared.Extensions;
using Kege.Domain.Shared.Models.Export;
using Kege.Ef;
using Kim.Serializer.Serializer;
using Kim.Serializer.SimpleDecrypt;
using Microsoft.EntityFrameworkCore;
using Repository.Ef;
using Shared.Application.Contracts.Services;

namespace Kege.Application.Services;

/// <summary>
/// Writes each started KIM of the module as an encrypted WorkstationExam file into
/// drive/KEGE_exam/RR-SS-yyyyMMdd-SSSS-AAAA, the folder that PackageService checks and packs.
/// </summary>
internal class KegeExportService : IExportService
{
    private readonly IRepository<KegeDbContext> _repository;
    private readonly ISettingsService _settingsService;
    private readonly IExamModulesService _examModulesService;
    private readonly IAuditoriumService _auditoriumService;
    private readonly IComputerInfoService _computerInfoService;
    private readonly ISoftwareVersionService _softwareVersionService;
    private readonly IExportSettings _exportSettings;
    private readonly IFileSaver _fileSaver;
    private readonly IMapper _mapper;

    public KegeExportService(IRepository<KegeDbContext> repository, ISettingsService settingsService,
        IExamModulesService examModulesService, IAuditoriumService auditoriumService,
        IComputerInfoService computerInfoService, ISoftwareVersionService softwareVersionService,
        IExportSettings exportSettings, IFileSaver fileSaver, IMapper mapper)
    {
        _repository = repository;
        _settingsService = settingsService;
        _examModulesService = examModulesService;
        _auditoriumService = auditoriumService;
        _computerInfoService = computerInfoService;
        _softwareVersionService = softwareVersionService;
        _exportSettings = exportSettings;
        _fileSaver = fileSaver;
        _mapper = mapper;
    }

    /// <summary>
    /// True when any KIM of the module has been started, which is the same filter that
    /// GetStartedKimsAsync uses.
    /// </summary>
    public async Task<bool> IsUsedAsync(int examModuleId)
    {
        return await _repository.ExecuteAsync(ctx =>
            ctx.KegeKims.AnyAsync(k => k.ExamModuleId == examModuleId && k.StartExamDate != null));
    }

    public async Task<List<KegeExamExportItem>> GetListAsync(int examModuleId)
    {
        // AnswerCount counts tasks that have at least one answer, not the answers themselves.
        // HashSum is computed from the ordered tasks.
        return (await GetStartedKimsAsync(examModuleId)).Select(k => new KegeExamExportItem
        {
            BrNumber = k.BrNumber,
            KimNumber = k.KimNumber,
            EndExamDateTime = k.FinishExamDate,
            HashSum = k.KegeTasks.ToList().GetAnswersHash(k.KimNumber),
            AnswerCount = k.KegeTasks.Count(t => t.KegeAnswers.Count > 0),
            SaveDateTime = k.SaveDateTime
        }).ToList();
    }

    public async Task SaveToEncryptFile(int examModuleId, string drivePath)
    {
        var kims = await GetStartedKimsAsync(examModuleId);
        // When there are no started KIMs this throws before any folder or file is made.
        if (kims.Count == 0)
            throw new InvalidOperationException("Нет работ участников для сохранения");

        var station = await _settingsService.GetStationAsync();
        var examModule = await _examModulesService.GetExamModuleAsync(examModuleId)
                         ?? throw new InvalidOperationException("Модуль не найден");
        var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examModuleId);
        // The station, then the module, then the auditorium are mapped onto the same ExamInfo, so
        // a field set by a later map overrides one set earlier.
        var examInfo = _mapper.Map(auditorium, _mapper.Map(examModule, _mapper.Map<ExamInfo>(station)));
        var hash = await _computerInfoService.GetComputerUniqueHashAsync();
        var version = _softwareVersionService.Get().Version;
        // For example, region 5, subject 2, station 123 and auditorium 45 give "05-02-<exam date
        // as yyyyMMdd>-0123-0045".
        var folder = Path.Combine(drivePath, _exportSettings.ExportAnswerFolderName,
            $"{examInfo.RegionCode:00}-{examInfo.SubjectCode:00}-{examInfo.ExamDate:yyyyMMdd}-{examInfo.StationCode:0000}-{examInfo.AuditoriumCode:0000}");

        var saved = new Dictionary<Guid, (string Name, int Size)>();
        foreach (var kim in kims)
        {
            var data = XSerializer.Serialize(new WorkstationExam(examInfo, kim, hash, version)).Encrypt();
            // Computer number 7 and BrNumber X give "007_X.kege".
            var fileName = $"{examInfo.ComputerNumber:000}_{kim.BrNumber}.kege";
            _fileSaver.Save(Path.Combine(folder, fileName), data);
            // If a save throws, the loop stops and no KIM gets its save data recorded, even for
            // files already written.
            saved[kim.Id] = (fileName, data.Length);
        }

        await _repository.ExecuteAsync(async ctx =>
        {
            var now = DateTime.Now;
            // The KIMs are loaded again with tracking, because the earlier list was read with
            // AsNoTracking and changes to it would not be saved. All of them share one timestamp.
            foreach (var kim in await ctx.KegeKims.Where(k => saved.Keys.Contains(k.Id)).ToListAsync())
            {
                kim.SaveDateTime = now;
                (kim.SaveFileName, kim.SaveFileSize) = saved[kim.Id];
            }

            await ctx.SaveChangesAsync();
        });
    }

    private async Task<List<KegeKim>> GetStartedKimsAsync(int examModuleId)
    {
        var kims = await _repository.ExecuteAsync(ctx => ctx.KegeKims
            .AsNoTracking()
            .Include(k => k.KegeTasks).ThenInclude(t => t.AnswerStructure)
            .Include(k => k.KegeTasks).ThenInclude(t => t.KegeAnswers)
            .Where(k => k.ExamModuleId == examModuleId && k.StartExamDate != null)
            .ToListAsync());

        foreach (var kim in kims)
        {
            // Sorting tasks by number and answers by row then column makes the hash and the file
            // content independent of the order in which the database returns rows.
            kim.KegeTasks = kim.KegeTasks.OrderBy(t => t.Number).ToList();
            foreach (var task in kim.KegeTasks)
                task.KegeAnswers = task.KegeAnswers.OrderBy(a => a.Row).ThenBy(a => a.Column).ToList();
        }

        return kims;
    }
}
