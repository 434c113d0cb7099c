/*
 * Builds, stores and reads per-auditorium scan statistics in ScanDbContext, with all database work
 * running inside _repository.ExecuteAsync callbacks. Recalculation goes from the CalcAsync
 * overloads into ReCalcAsync. It loads one scan-auditorium exam with its non-deleted scans and
 * resolves its subject from the schedule manager. On first run it creates one stat item per
 * ScanStats value, then fills each item's ActualCount through the calc service and saves. Reads
 * either return the stored stat items, rebuild a stat list through the build service, or sum
 * selected stat types across a module into a Summary.
 */
using AutoMapper;
using ExamManagement.Domain.Shared.Enums;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Repository.Ef;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Scan.Domain.Shared.Contracts;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Entities;
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models;
using Scan.Domain.Shared.Models.ScanStatistic;
using Scan.Ef;
using Scheduler.Core.Async;
using Scheduler.Core.Entities;
using ExamManagement.Application.Contracts.Services;
using ScanStatList = Scan.Domain.Shared.Models.ScanStatistic.ScanStatList;
using StatItem = Scan.Domain.Shared.Models.ScanStatistic.StatItem;
using ScanAuditorium = Scan.Domain.Shared.Models.ScanStatistic.ScanAuditorium;

namespace Scan.Application.Services;

/// <summary>
///     Сервис для построения статистики сканирований по аудиториям
/// </summary>
public class StatisticService : IStatisticService, IScanStatsService
{
    private readonly ILogger<StatisticService> _logger;
    private readonly IMapper _mapper;
    private readonly IScheduleManager _scheduleManager;
    private readonly IRepository<ScanDbContext> _repository;
    private readonly ISettingsService _settingsService;
    /// <summary>
    /// The build service turns auditorium data into a stat list, and the calc service computes
    /// per-type counts from scans; the two are used by separate paths and never call each other
    /// here.
    /// </summary>
    private readonly IStatisticBuildService _statBuildService;
    private readonly IStatisticCalcService _statCalcService;

    /// <summary>
    ///     .ctor
    /// </summary>
    public StatisticService(
        IRepository<ScanDbContext> repository,
        ISettingsService settingsService,
        IStatisticCalcService statCalcService,
        IStatisticBuildService statBuildService,
        IScheduleManager scheduleManager,
        IMapper mapper,
        ILogger<StatisticService> logger)
    {
        _repository = repository;
        _settingsService = settingsService;
        _logger = logger;
        _statCalcService = statCalcService;
        _statBuildService = statBuildService;
        _scheduleManager = scheduleManager;
        _mapper = mapper;
    }

    /// <summary>
    ///     Получить статистику сканирования по аудитории в виде объекта для вычислений
    /// </summary>
    /// <param name="scanAuditoriumExamId">id аудитории</param>
    public async Task<ScanStatList> GetScanStatListAsync(int scanAuditoriumExamId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // Module type is read in its own query so it can be passed to the builder; FirstAsync
            // throws InvalidOperationException when no row has this id.
            var examType = await ctx.ScanAuditoriumExams
                .Where(sae => sae.Id == scanAuditoriumExamId)
                .Select(sae => sae.Auditorium.ExamModule.ModuleType)
                .FirstAsync();

            var queryable = ctx.ScanAuditoriumExams
                .Where(sae => sae.Id == scanAuditoriumExamId);

            // ProjectTo turns the AutoMapper mapping into the SQL select, so only the mapped
            // columns are loaded and no entity is tracked.
            var scanAuditorium = await _mapper.ProjectTo<ScanAuditorium>(queryable)
                .FirstOrDefaultAsync();

            if (scanAuditorium == null)
            {
                throw new InvalidOperationException("Не удалось получить инфомацию по аудитории.");
            }

            // The build needs the schedule's subject, so a code the schedule manager does not know
            // is treated as an error rather than skipped.
            var subject = await FindSubjectAsync(scanAuditorium.SubjectCode);

            if (subject == null)
            {
                throw new InvalidOperationException($"В расписании отсутствует предмет с кодом {scanAuditorium.SubjectCode}.");
            }

            // The result is computed from current data and not persisted; stored stat items are
            // not consulted on this path.
            return _statBuildService.Build(examType, subject, scanAuditorium);
        });
    }

    public async Task<List<StatItem>> GetStatItemsAsync(int scanAuditoriumExamId)
    {

        // Returns the rows last saved by ReCalcAsync; the list is empty if recalculation never ran
        // for this id or ClearStatsAsync removed them.
        return await _repository.ExecuteAsync(async ctx =>
        {
            var queryable = ctx.ScanStatisticItems.Where(i => i.ScanAuditoriumExamId == scanAuditoriumExamId);
            return await _mapper.ProjectTo<StatItem>(queryable).ToListAsync();
        });
    }

    /// <summary>
    /// Пересчитать статистику по аудиториям и экзамену
    /// </summary>
    public async Task CalcAsync(int examModuleId, int auditoriumCode)
    {
        // Both values are required; ReCalcAsync matches on module id and auditorium code together
        // and uses the first matching scan-auditorium exam.
        await ReCalcAsync(examModuleId, auditoriumCode);
    }

    /// <summary>
    /// Пересчитать статистику по аудитории
    /// </summary>
    public async Task CalcAsync(int scanAuditoriumExamId)
    {
        await ReCalcAsync(scanAuditoriumExamId: scanAuditoriumExamId);
    }

    /// <summary>
    /// Получить статистику сканирования на основе данных из БД
    /// </summary>
    public async Task<Contracts.Models.ScanStatList> GetStatisticAsync(int scanAuditoriumExamId)
    {
        // Statistics come from a fresh build rather than from stored stat items; the domain list
        // is then mapped onto the contract model.
        var scanStatList = await GetScanStatListAsync(scanAuditoriumExamId);
        var scanStats = _mapper.Map<Contracts.Models.ScanStatList>(scanStatList);
        return scanStats;
    }

    /// <summary>
    /// Очистить статистику (для пересчета)
    /// </summary>
    public async Task ClearStatsAsync(int scanAuditoriumExamId)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            // Rows are loaded so the change tracker can delete them; afterwards the next
            // ReCalcAsync finds no StatItems and creates a full new set.
            var items = await ctx.ScanStatisticItems
                .Where(s => s.ScanAuditoriumExamId == scanAuditoriumExamId)
                .ToListAsync();

            ctx.RemoveRange(items);
            await ctx.SaveChangesAsync();
        });
    }

    public async Task<Summary> GetSummaryAsync(int examModuleId)
    {
        // Only these five types feed the summary; the Contains call below becomes an SQL IN filter
        // on StatType.
        var statList = new List<ScanStats>
        {
            ScanStats.AccountingForm,
            ScanStats.TotalScanInTR,
            ScanStats.Dbo2,
            ScanStats.ZPF_CS_CB_WORK,
            ScanStats.CBRecorded
        };

        return await _repository.ExecuteAsync(async ctx =>
        {
            // Counts exported auditoriums, meaning those with ExportTime set, skipping deleted
            // ones and the test auditorium code.
            var exportedAuditoriumCount = await ctx.ScanAuditoriumExams
                .Where(s => !s.IsDeleted && s.Auditorium.Code != (int)AuditoriumCodes.Test && s.Auditorium.ExamModuleId == examModuleId && s.ExportTime.HasValue)
                .CountAsync();

            // Sums ActualCount per stat type in the database; a type with no rows is absent from
            // the result rather than present with zero.
            var stats = await ctx.ScanStatisticItems
                .Where(s => !s.ScanAuditoriumExam.IsDeleted
                            && s.ScanAuditoriumExam.Auditorium.Code != (int)AuditoriumCodes.Test
                            && s.ScanAuditoriumExam.Auditorium.ExamModuleId == examModuleId
                            && statList.Contains(s.StatType))
                .GroupBy(i => i.StatType, i => i.ActualCount)
                .Select(g => new { StatType = g.Key, Count = g.Sum(i => i) }).ToListAsync();

            // Missing types fall back to 0. For example, ZPF_CS_CB_WORK totals of 40 and
            // CBRecorded totals of 5 give FormCount 45, and IsUsed is true only when the
            // AccountingForm total exceeds zero.
            return new Summary
            {
                ExportedAuditoriumCount = exportedAuditoriumCount,
                FullWorkCount = stats.FirstOrDefault(s => s.StatType == ScanStats.TotalScanInTR)?.Count ?? 0,
                Dbo2Count = stats.FirstOrDefault(s => s.StatType == ScanStats.Dbo2)?.Count ?? 0,
                FormCount = stats.Where(i => i.StatType is ScanStats.ZPF_CS_CB_WORK or ScanStats.CBRecorded).Sum(i => i.Count),
                IsUsed = stats.Any(s => s.StatType == ScanStats.AccountingForm && s.Count > 0)
            };
        });
    }

    private async Task ReCalcAsync(
        int? examModuleId = null,
        int? auditoriumCode = null,
        int? scanAuditoriumExamId = null)
    {
        _logger.LogInformation($"Пересчет статистики по scanAuditoriumExamId {scanAuditoriumExamId}.");

        try
        {
            // Callers must pass either scanAuditoriumExamId alone or both examModuleId and
            // auditoriumCode; any other combination throws before the database is touched.
            if (!scanAuditoriumExamId.HasValue)
            {
                if (!examModuleId.HasValue || !auditoriumCode.HasValue)
                {
                    throw new ArgumentNullException(
                        "Должен быть задан параметр scanAuditoriumExamId или параметры examModuleId и auditoriumCode.");
                }
            }

            var station = await _settingsService.GetStationAsync();

            await _repository.ExecuteAsync(async ctx =>
            {
                // Including StatItems lets existing rows be updated in place instead of inserting
                // a second set. The filters skip whichever criterion was not supplied, and only
                // the first match is recalculated.
                var list = await ctx.ScanAuditoriumExams
                    .Include(sae => sae.StatItems) // если объект уже был создан, то будет перезаполнен
                    .Where(sae =>
                        (!examModuleId.HasValue || (sae.Auditorium.ExamModuleId == examModuleId &&
                                                    sae.Auditorium.Code == auditoriumCode)))
                    .Where(sae => !scanAuditoriumExamId.HasValue || sae.Id == scanAuditoriumExamId)
                    .Select(sae => new
                    {
                        SubjectCode = sae.Auditorium.ExamModule.Exam.SubjectCode,
                        ScanInAuditorium = sae.Auditorium.ExamModule.ModuleType == ModuleType.Mobile,
                        AuditoriumCode = sae.Auditorium.Code,
                        ScanAuditoriumExam = sae,
                        Scans = sae.ScanSessions.SelectMany(ss => ss.Scans)
                            .Where(s => !s.IsDeleted).ToList()
                    })
                    .FirstOrDefaultAsync();

                // An unknown id or module/auditorium pair ends quietly with nothing saved.
                if (list is null)
                    return;

                var subject = await FindSubjectAsync(list.SubjectCode);

                if (subject == null)
                {
                    throw new InvalidOperationException($"В расписании отсутствует предмет с кодом {list.SubjectCode}.");
                }

                var scanList = list.Scans.ToList();
                StatParams statParams = new StatParams
                {
                    Subject = subject,
                    AuditoriumCode = list.AuditoriumCode.Value,
                    ScanInAuditory = list.ScanInAuditorium
                };


                // New items are added to the context so SaveChangesAsync inserts them, while
                // reused items are already tracked and only their counts are updated.
                var statItems = list.ScanAuditoriumExam.StatItems.Any()
                    ? list.ScanAuditoriumExam.StatItems
                    : CreateStatItems(list.ScanAuditoriumExam.Id);

                if (!list.ScanAuditoriumExam.StatItems.Any())
                {
                    await ctx.ScanStatisticItems.AddRangeAsync(statItems);
                }

                // Every item is recounted from the full scan list, so earlier counts never carry
                // over.
                foreach (var si in statItems)
                    si.ActualCount = _statCalcService.Count(si.StatType, statParams, scanList);

                list.ScanAuditoriumExam.MissingRequiredForms = _statCalcService.GetMissingRequiredForms(statParams, scanList);

                await ctx.SaveChangesAsync();
            });
        }
        catch (Exception e)
        {
            // The error is logged here and rethrown unchanged, so callers still see the original
            // exception.
            _logger.LogError(e, "Ошибка при пересчете статистики");
            throw;
        }
    }

    private async Task<Subject> FindSubjectAsync(int subjectCode)
    {
        // The whole subject list is fetched on every call and searched by code; the result is null
        // when the code is absent.
        var subjects = await _scheduleManager.GetSubjectsAsync();
        return subjects.FirstOrDefault(s => s.SubjectCode == subjectCode);
    }

    private List<ScanStatisticStatItem> CreateStatItems(int scanAuditoriumExamId)
    {
        // Enum.GetValues repeats a numeric value for each member name that shares it, so Distinct
        // keeps one stat row per value.
        var stats = Enum.GetValues<ScanStats>().Distinct()
            .Select(s =>
                new ScanStatisticStatItem
                {
                    ScanAuditoriumExamId = scanAuditoriumExamId,
                    StatType = s
                }
            )
            .ToList();

        return stats;
    }
}
