/*
 * Manages the checklist rows of each exam module through an EF Core context: it builds them from
 * the checklist builder's item types, reads them back as contract models, and updates, resets or
 * deletes their completion flags. Every method does its work inside the repository's ExecuteAsync
 * callback, which supplies the context. To create rows, the module's exam subject code is matched
 * against the subject source, and the module type and subject type are passed to the builder. The
 * AddArmWorkStationInLocalGroup item is stored as completed when created, and it is also reported
 * as completed on read for main-testing modules.
 */
using System.Threading.Tasks;
using AutoMapper;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Domain.Shared.Entities;
using ExamManagement.Domain.Shared.Enums;
using ExamManagement.Domain.Shared.Services;
using ExamManagement.Ef;
using Kim.Extension;
using Microsoft.EntityFrameworkCore;
using Repository.Ef;
using Scheduler.Core.Async;
using ICertificatePackageService = ExamManagement.Application.Contracts.Services.ICertificatePackageService;

namespace ExamManagement.Application.Services;

internal class ChecklistService : IChecklistService
{
    private readonly ICertificatePackageService _certificatePackageService;
    private readonly IChecklistBuilder _checklistBuilder;
    private readonly IMapper _mapper;
    private readonly IRepository<ExamManagementDbContext> _repository;
    private readonly ISubjectSource _subjectSource;

    public ChecklistService(
        IRepository<ExamManagementDbContext> repository,
        ICertificatePackageService certificatePackageService,
        IChecklistBuilder checklistBuilder,
        ISubjectSource subjectSource,
        IMapper mapper)
    {
        _repository = repository;
        _certificatePackageService = certificatePackageService;
        _checklistBuilder = checklistBuilder;
        _subjectSource = subjectSource;
        _mapper = mapper;
    }

    /// <summary>
    /// Throws InvalidOperationException when no module has the given id. Otherwise it returns the
    /// module's stored rows as models, with some completion flags adjusted in memory only.
    /// </summary>
    public async Task<List<ChecklistItem>> GetCheckListAsync(int examModuleId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var module = await ctx.ExamModules.FirstOrDefaultAsync(m => m.Id == examModuleId);
            if (module == null)
                throw new InvalidOperationException("Не удалось найти модуль.");

            var checklist = await ctx.Checklists.Where(i => i.ExamModuleId == examModuleId).ToListAsync();
            var result = _mapper.Map<List<ChecklistItem>>(checklist);

            // The flag written here is derived from whether the certificate package service
            // returns a non-null package. It changes only the returned model, not the stored row.
            var prepareCp = result.FirstOrDefault(x => x.ItemType == Contracts.Enums.ChecklistItemType.PrepareCpForTesting);
            if (prepareCp != null)
            {
                var cPkg = await _certificatePackageService.GetAsync();
                prepareCp.Completed = cPkg != null;
            }

            if (module.ModuleType == ModuleType.MainTesting)
            {
                var addArmWorkStation =
                    result.FirstOrDefault(x => x.ItemType == Contracts.Enums.ChecklistItemType.AddArmWorkStationInLocalGroup);
                if (addArmWorkStation != null)
                    addArmWorkStation.Completed = true;
            }

            // Sorting by ItemType orders the items by the enum's underlying value.
            return result.OrderBy(i => i.ItemType).ToList();
        });
    }

    public async Task CreateCheckListAsync(int examModuleId)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            // Include loads Exam so that its SubjectCode is available. FirstAsync throws if the
            // module id does not exist.
            var module = await ctx.ExamModules.Include(em => em.Exam).FirstAsync(em => em.Id == examModuleId);
            var subjects = await _subjectSource.GetSubjectsAsync();
            // First throws when the subject source has no subject with the exam's code.
            var subject = subjects.First(s => s.SubjectCode == module.Exam.SubjectCode);

            // Each item type from the builder becomes one row for this module. Only the
            // AddArmWorkStationInLocalGroup row starts as completed.
            var checkItems = _checklistBuilder.Build(module.ModuleType, subject.SubjectType)
                .Select(it => new Checklist
                {
                    ExamModuleId = module.Id,
                    ChecklistItemType = it,
                    Completed = it == ChecklistItemType.AddArmWorkStationInLocalGroup
                })
                .ToList();


            await ctx.AddRangeAsync(checkItems);
            await ctx.SaveChangesAsync();
        });
    }

    /// <summary>
    /// Creates checklists for every in-process module of the given internet package that has no
    /// checklist rows yet, so a repeated call skips modules that were already filled.
    /// </summary>
    public async Task GenerateChecklistsAsync(int internetPackageId)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            // The projection loads only the id, module type and subject code needed to build the
            // rows.
            var modules = await ctx.ExamModules
                .Where(em => em.Exam.InternetPackageId == internetPackageId)
                .Where(em => em.ExamState == ExamState.InProcess)
                .Where(em => !em.Checklist.Any())
                .Select(m => new
                {
                    m.Id,
                    m.ModuleType,
                    m.Exam.SubjectCode
                })
                .ToListAsync();

            var subjects = await _subjectSource.GetSubjectsAsync();

            // All the per-module SaveChangesAsync calls run inside one transaction. If a later
            // module throws, for example when First finds no subject, the transaction is disposed
            // without a commit and rows saved for earlier modules are rolled back.
            await using var tran = await ctx.Database.BeginTransactionAsync();
            foreach (var module in modules)
            {
                var subject = subjects.First(s => s.SubjectCode == module.SubjectCode);
                var checkItems = _checklistBuilder.Build(module.ModuleType, subject.SubjectType)
                    .Select(it => new Checklist
                    {
                        ExamModuleId = module.Id,
                        ChecklistItemType = it,
                        Completed = it == ChecklistItemType.AddArmWorkStationInLocalGroup
                    })
                    .ToList();

                await ctx.AddRangeAsync(checkItems);
                await ctx.SaveChangesAsync();
            }

            await tran.CommitAsync();
        });
    }

    public async Task ResetChecklistAsync(int examModuleId)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            // Clears the completion flag on every row of the module. With no rows, the save has
            // nothing to write.
            await using var tran = await ctx.Database.BeginTransactionAsync();
            var checkListItems = await ctx.Checklists.Where(i => i.ExamModuleId == examModuleId).ToListAsync();
            checkListItems.ForEach(i => { i.Completed = false; });
            await ctx.SaveChangesAsync();
            await tran.CommitAsync();
        });
    }

    public async Task DeleteCheckListAsync(int examModuleId)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            var checkListItems = await ctx.Checklists.Where(i => i.ExamModuleId == examModuleId).ToListAsync();

            // Returns early when the module has no rows, so nothing is removed or saved.
            if (!checkListItems.Any())
                return;

            ctx.RemoveRange(checkListItems);
            await ctx.SaveChangesAsync();
        });
    }

    public async Task<ChecklistItem> SetStatusAsync(int checkItemId, bool completed)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // FirstAsync throws if no checklist row has this id. The returned model reflects the
            // saved flag.
            var chkItem = await ctx.Checklists.FirstAsync(i => i.Id == checkItemId);
            chkItem.Completed = completed;
            await ctx.SaveChangesAsync();
            return _mapper.Map<ChecklistItem>(chkItem);
        });
    }

    public async Task<ChecklistItem> SetStatusAsync(
        int examModuleId,
        Contracts.Enums.ChecklistItemType itemType,
        bool completed)
    {
        // The contract enum is converted to the domain enum before the query, so the filter
        // compares stored domain values.
        var type = _mapper.Map<Domain.Shared.Enums.ChecklistItemType>(itemType);
        return await _repository.ExecuteAsync(async ctx =>
        {
            var chkItem = await ctx.Checklists.FirstOrDefaultAsync(i =>
                i.ExamModuleId == examModuleId && i.ChecklistItemType == type);

            if (chkItem == null)
                throw new InvalidOperationException(
                    $"Не удалось найти checklistitem {itemType.GetDescription()} для examModuleId {examModuleId}.");

            chkItem.Completed = completed;

            await ctx.SaveChangesAsync();

            return _mapper.Map<ChecklistItem>(chkItem);
        });
    }

    /// <summary>
    /// Updates only the rows whose ids appear in items. Ids that match no row are skipped, and the
    /// returned list holds only the rows that were found.
    /// </summary>
    public async Task<List<ChecklistItem>> SetStatusAsync(int examModuleId, List<CheckListItemState> items)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var ids = items.Select(i => i.Id).ToList();
            var list = await ctx.Checklists.Where(i => ids.Contains(i.Id)).ToListAsync();

            // With duplicate ids, the first entry wins: for example, items [{Id 5, true}, {Id 5,
            // false}] set row 5 to completed.
            foreach (var checkItem in list) checkItem.Completed = items.First(i => i.Id == checkItem.Id).Completed;

            await ctx.SaveChangesAsync();

            return _mapper.Map<List<ChecklistItem>>(list);
        });
    }
}
