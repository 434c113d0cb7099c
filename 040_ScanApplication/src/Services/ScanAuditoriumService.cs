/*
 * Keeps the scan rooms of an exam module; each room is a ScanAuditoriumExam linked to an
 * Auditorium that holds the code. Rooms are found or created by code through GetOrCreateIdAsync
 * and changed through UpdateAsync, which adds a log entry mapped from the room with an action
 * letter ("I" on create, "U" on change, "D" on delete) and returns the room reread as a model.
 * Rooms come from print journals, from a symmetric key's room list or from the user. The allowed
 * blank and form types depend on the subject found in the schedule.
 */
using AutoMapper;
using ExamManagement.Domain.Shared.Entities;
using Kim.Common.Infrastructure.Enums;
using Kim.Extension;
using Microsoft.EntityFrameworkCore;
using Repository.Ef;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Entities;
using Scan.Domain.Shared.Enums;
using Scan.Ef;
using Scheduler.Core.Async;
using Scheduler.Core.Entities;
using SymmetricKeys.Application.Contracts.Services;
using BlankType = Scan.Application.Contracts.Models.BlankType;
using ScanAuditorium = Scan.Application.Contracts.Models.ScanAuditorium;

namespace Scan.Application.Services;

/// <summary>
/// The rooms of an exam module whose forms are scanned: a room is created once per code (staff 7777,
/// test 10000, or a code set later), and every change of its figures is written to its change log.
/// </summary>
internal class ScanAuditoriumService(
    IRepository<ScanDbContext> repository,
    IScheduleManager scheduleManager,
    IBlankConfiguration blankConfiguration,
    IFormTypeBuilder formTypeBuilder,
    ISymmetricKeyService symmetricKeyService,
    IMapper mapper) : IScanAuditoriumService
{
    public Task<int> CreateTestAuditoriumAsync(int examModuleId) => GetOrCreateIdAsync(examModuleId, (int)AuditoriumCodes.Test);

    public Task<int> CreateStaffAuditoriumAsync(int examModuleId) => GetOrCreateIdAsync(examModuleId, (int)AuditoriumCodes.Staff);

    /// <summary>
    /// The new room has no code, so NeedToSetAuditoriumInfoAsync reports it until a code and a
    /// participant count are set.
    /// </summary>
    public Task<int> CreateScanAuditoriumAsync(int examModuleId) => GetOrCreateIdAsync(examModuleId, null);

    public async Task<ScanAuditorium> CreateAuditoriumAsync(int examModuleId) =>
        await GetAsync(await CreateScanAuditoriumAsync(examModuleId));

    /// <summary>
    /// Sums the printed sets of every print journal per room code and stores each sum, creating
    /// rooms that don't exist yet. Codes with no journals are left as they are.
    /// </summary>
    public async Task AddOrUpdateScanAuditoriumsFromPrintJournalsAsync(int examModuleId)
    {
        var printed = await repository.ExecuteAsync(ctx => ctx.PrintJournals
            .Where(j => j.ExamModuleId == examModuleId)
            .GroupBy(j => j.AuditoriumCode)
            .Select(g => new { Code = g.Key, Count = g.Sum(j => j.PrintedSetCount) })
            .ToListAsync());

        foreach (var p in printed)
            await SetPrintedAsync(examModuleId, p.Code, p.Count);
    }

    public async Task AddAuditoriumsFromKeyAsync(int examModuleId, int symmetricKeyId)
    {
        // FirstAsync throws when the module is unknown.
        var subjectCode = await repository.ExecuteAsync(ctx => ctx.ExamModules
            .Where(m => m.Id == examModuleId).Select(m => m.Exam.SubjectCode).FirstAsync());

        foreach (var aud in await symmetricKeyService.GetKeyAuditoriumsAsync(symmetricKeyId, subjectCode))
        {
            var id = await GetOrCreateIdAsync(examModuleId, aud.Code);
            // Rooms named in the key are marked as in the key and take the key's participant
            // count, logged with an empty editor.
            await UpdateAsync(id, "", "U", sae =>
            {
                sae.OutOfKey = false;
                sae.ParticipantCount = aud.ParticipantCount;
            });
        }
    }

    /// <summary>
    /// By default deleted rooms are found too. Returns null when no room has that code.
    /// </summary>
    public async Task<ScanAuditorium> GetAsync(int examModuleId, int auditoriumCode, bool skipDeleted = false) =>
        await repository.ExecuteAsync(ctx => mapper.ProjectTo<ScanAuditorium>(ctx.ScanAuditoriumExams
                .Where(sae => sae.Auditorium.ExamModuleId == examModuleId && sae.Auditorium.Code == auditoriumCode)
                .Where(sae => !skipDeleted || !sae.IsDeleted))
            .FirstOrDefaultAsync());

    public async Task<ScanAuditorium> GetAsync(int scanAuditoriumExamId) =>
        await repository.ExecuteAsync(ctx => mapper.ProjectTo<ScanAuditorium>(ctx.ScanAuditoriumExams
            .Where(sae => sae.Id == scanAuditoriumExamId)).FirstOrDefaultAsync());

    public async Task<ScanAuditorium> SaveAsync(int examModuleId, ScanAuditorium scanAuditorium, string editor = "")
    {
        // A model with Id 0 is matched by code first, so saving a new model whose code is already
        // in use updates that room.
        var id = scanAuditorium.Id != 0 ? scanAuditorium.Id : await GetOrCreateIdAsync(examModuleId, scanAuditorium.Code);
        return await UpdateAsync(id, editor, "U", sae =>
        {
            mapper.Map(scanAuditorium, sae);
            // The map ignores Auditorium, so the code is written onto the linked auditorium row
            // here.
            sae.Auditorium.Code = scanAuditorium.Code;
        });
    }

    /// <summary>
    /// True when the room lacks a code or a participant count. An unknown id gives false.
    /// </summary>
    public async Task<bool> NeedToSetAuditoriumInfoAsync(int scanAuditoriumExamId) =>
        await repository.ExecuteAsync(ctx => ctx.ScanAuditoriumExams
            .AnyAsync(sae => sae.Id == scanAuditoriumExamId && (sae.Auditorium.Code == null || sae.ParticipantCount == null)));

    public async Task<List<ScanAuditoriumInfo>> GetScanAuditoriumsAsync(int examModuleId) =>
        await repository.ExecuteAsync(ctx => ctx.ScanAuditoriumExams
            .Where(sae => sae.Auditorium.ExamModuleId == examModuleId && !sae.IsDeleted)
            .Select(sae => new ScanAuditoriumInfo { Id = sae.Id, Code = sae.Auditorium.Code, ExportTime = sae.ExportTime })
            .ToListAsync());

    /// <summary>
    /// Unlike GetAsync, this leaves deleted rooms out by default.
    /// </summary>
    public async Task<List<ScanAuditoriumListItem>> GetAuditoriumListAsync(int examModuleId, bool skipDeleted = true) =>
        await repository.ExecuteAsync(ctx => mapper.ProjectTo<ScanAuditoriumListItem>(ctx.ScanAuditoriumExams
                .Where(sae => sae.Auditorium.ExamModuleId == examModuleId && (!skipDeleted || !sae.IsDeleted))
                .OrderBy(sae => sae.Auditorium.Code))
            .ToListAsync());

    public async Task<List<string>> GetAllowedBlankTypeNamesAsync(int examModuleId) =>
        (await GetAllowedBlankTypesAsync(examModuleId)).Select(t => t.Name).ToList();

    public async Task<List<BlankType>> GetAllowedBlankTypesAsync(int examModuleId)
    {
        var allowed = blankConfiguration.GetAllowedBlankTypes(await GetSubjectAsync(examModuleId));
        // Distinct drops enum names that share a value, and the bit test keeps only single-flag
        // values. For example, 4 & 3 is 0, so 4 stays; 6 & 5 is 4, so the combined value 6 is
        // dropped.
        return Enum.GetValues<BlankBarcodeType>().Distinct()
            .Where(t => t != BlankBarcodeType.Unknown && ((long)t & ((long)t - 1)) == 0 && allowed.HasFlag(t))
            .Select(t => new BlankType { Type = t, Name = t.GetDescription(", ") })
            .ToList();
    }

    public async Task<List<FormType>> GetAllowedFromTypesAsync(int examModuleId, int scanAuditoriumCode) =>
        formTypeBuilder.GetFormTypes((await GetSubjectAsync(examModuleId)).BlankSetType, scanAuditoriumCode);

    /// <summary>
    /// Deletion only sets IsDeleted, so the room and its log remain.
    /// </summary>
    public async Task DeleteAsync(int scanAuditoriumExamId, string editor) =>
        await UpdateAsync(scanAuditoriumExamId, editor, "D", sae => sae.IsDeleted = true);

    public async Task<bool> HasDuplicateAsync(int examModuleId, int auditoriumCode) =>
        await repository.ExecuteAsync(ctx => ctx.ScanAuditoriumExams
            .AnyAsync(sae => sae.Auditorium.ExamModuleId == examModuleId && sae.Auditorium.Code == auditoriumCode && !sae.IsDeleted));

    public async Task<List<ScanAuditoriumLog>> GetChangeLogAsync(int scanAuditoriumExamId) =>
        await repository.ExecuteAsync(ctx => mapper.ProjectTo<ScanAuditoriumLog>(ctx.ScanAuditoriumExamLog
                .Where(l => l.ScanAuditoriumExamId == scanAuditoriumExamId)
                .OrderBy(l => l.ChangeDate))
            .ToListAsync());

    /// <summary>
    /// Changes to the export time are not logged.
    /// </summary>
    public async Task<ScanAuditorium> UpdateExportTime(int scanAuditoriumExamId, DateTime exportTime) =>
        await UpdateAsync(scanAuditoriumExamId, null, null, sae => sae.ExportTime = exportTime);

    /// <summary>
    /// A null count clears the printed value.
    /// </summary>
    public async Task SetPrintedAsync(int examModuleId, int auditoriumCode, int? pritedCount)
    {
        var id = await GetOrCreateIdAsync(examModuleId, auditoriumCode);
        await UpdateAsync(id, "", "U", sae => sae.PrintedSetCount = pritedCount);
    }

    public async Task<IgnoreNotificationInfo> GetIgnoreNotificationInfo(int scanAuditoriumExamId) => new()
    {
        CanSet = blankConfiguration.IgnoreNotifications,
        IsIgnoreNotifications = (await GetAsync(scanAuditoriumExamId)).IgnoreNotifications
    };

    public async Task<IgnoreNotificationInfo> SetIgnoreNotificationsAsync(int scanAuditoriumExamId)
    {
        // When the configuration forbids it, nothing changes and the current state is returned.
        if (blankConfiguration.IgnoreNotifications)
            await UpdateAsync(scanAuditoriumExamId, null, null, sae => sae.IgnoreNotifications = true);
        return await GetIgnoreNotificationInfo(scanAuditoriumExamId);
    }

    private async Task<Subject> GetSubjectAsync(int examModuleId)
    {
        var subjectCode = await repository.ExecuteAsync(ctx => ctx.ExamModules
            .Where(m => m.Id == examModuleId).Select(m => m.Exam.SubjectCode).FirstAsync());
        // Throws when the schedule has no subject with the module's subject code.
        var subject = (await scheduleManager.GetSubjectsAsync()).FirstOrDefault(s => s.SubjectCode == subjectCode)
            ?? throw new InvalidOperationException($"В расписании отсутствует предмет с кодом {subjectCode}.");
        return subject;
    }

    // The room of a code, or a new one (a null code is always new); the room's auditorium is made when missing.
    private async Task<int> GetOrCreateIdAsync(int examModuleId, int? code) =>
        await repository.ExecuteAsync(async ctx =>
        {
            // Deleted rooms don't count, so a code whose room was deleted gets a new room.
            var existing = code == null ? null : await ctx.ScanAuditoriumExams
                .FirstOrDefaultAsync(sae => sae.Auditorium.ExamModuleId == examModuleId && sae.Auditorium.Code == code && !sae.IsDeleted);
            if (existing != null)
                return existing.Id;

            // An existing auditorium with the code is reused, so a room made after a deletion
            // links to the same auditorium row.
            var auditorium = (code == null ? null : await ctx.Auditoriums.FirstOrDefaultAsync(a => a.ExamModuleId == examModuleId && a.Code == code))
                ?? new Auditorium { ExamModuleId = examModuleId, Code = code };
            // New rooms start out of the key until AddAuditoriumsFromKeyAsync clears the flag.
            var sae = new ScanAuditoriumExam { Auditorium = auditorium, OutOfKey = true };
            ctx.ScanAuditoriumExams.Add(sae);
            // Saved first so that the room has its generated Id before the "I" log entry is built
            // from it.
            await ctx.SaveChangesAsync();
            ctx.ScanAuditoriumExamLog.Add(Log(sae, "", "I"));
            await ctx.SaveChangesAsync();
            return sae.Id;
        });

    // Changes a room and, when an action is given, writes the change to its log.
    private async Task<ScanAuditorium> UpdateAsync(int scanAuditoriumExamId, string editor, string action, Action<ScanAuditoriumExam> change)
    {
        await repository.ExecuteAsync(async ctx =>
        {
            // FirstAsync throws for an unknown id. Auditorium is loaded because the change and the
            // log read the code through it.
            var sae = await ctx.ScanAuditoriumExams.Include(s => s.Auditorium).FirstAsync(s => s.Id == scanAuditoriumExamId);
            change(sae);
            if (action != null)
                ctx.ScanAuditoriumExamLog.Add(Log(sae, editor, action));
            await ctx.SaveChangesAsync();
        });
        // Reread after the save, so the result shows what was stored.
        return await GetAsync(scanAuditoriumExamId);
    }

    /// <summary>
    /// Maps the room's current values into a new log entry and stamps it with the action, the
    /// editor (null becomes empty) and the local time.
    /// </summary>
    private ScanAuditoriumExamLog Log(ScanAuditoriumExam sae, string editor, string action)
    {
        var log = mapper.Map<ScanAuditoriumExamLog>(sae);
        log.ActionType = action;
        log.Editor = editor ?? "";
        log.ChangeDate = DateTime.Now;
        return log;
    }
}
