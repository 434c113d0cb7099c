/*
 * Decides whether the auditorium-code step of an exam module's checklist is satisfied, and keeps
 * the stored checklist item in step with that decision. It loads the checklist through
 * IChecklistService and the module with its auditoriums through the repository. It writes the
 * status back only when the stored value differs.
 */
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Application.Contracts.Services.Preparation;
using ExamManagement.Domain.Shared.Entities;
using ExamManagement.Ef;
using Microsoft.EntityFrameworkCore;
using Repository.Ef;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ExamManagement.Application.Services.Preparation
{
    internal class AuditoriumCodeChecker : IAuditoriumCodeChecker, IChecklistItemChecker
    {
        private readonly IRepository<ExamManagementDbContext> _repository;
        private readonly IChecklistService _checklistService;

        public AuditoriumCodeChecker(IRepository<ExamManagementDbContext> repository, IChecklistService checklistService)
        {
            _repository = repository;
            _checklistService = checklistService;
        }

        public async Task<bool> CompletedAsync(int examModuleId)
        {
            var checklist = await _checklistService.GetCheckListAsync(examModuleId);
            // An unknown module id throws a bare Exception rather than returning false.
            var examModule = await _repository.ExecuteAsync(async ctx => await ctx.ExamModules
                .Include(em => em.Auditoriums)
                .FirstOrDefaultAsync(em => em.Id == examModuleId)) ?? throw new Exception();

            var isReserve = examModule.IsReserve;
            var auditoriumCode = examModule.Auditoriums.FirstOrDefault()?.Code;

            // First throws if the checklist has no AuditoriumCode item.
            var auditoriumItem = checklist.First(i => i.ItemType == ChecklistItemType.AuditoriumCode);

            // For example, a reserve module with no auditoriums is completed. A module that is
            // neither reserve nor AccordanceReport counts only if its first auditorium has a
            // non-null code.
            var completed = examModule.ModuleType == Domain.Shared.Enums.ModuleType.AccordanceReport ||
                                                        isReserve || auditoriumCode != null;

            if (auditoriumItem.Completed != completed)
            {
                await _checklistService.SetStatusAsync(auditoriumItem.Id, completed);
            }

            return completed;
        }
    }
}
