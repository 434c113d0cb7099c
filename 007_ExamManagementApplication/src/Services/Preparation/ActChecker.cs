/*
 * Reports whether the act-system status item in an exam module's checklist is marked completed,
 * reading the checklist through IChecklistService.
 */
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Application.Contracts.Services.Preparation;
using System.Linq;
using System.Threading.Tasks;

namespace ExamManagement.Application.Services.Preparation
{
    internal class ActChecker : IActChecker, IChecklistItemChecker
    {
        private readonly IChecklistService _checklistService;

        public ActChecker(IChecklistService checklistService)
        {
            _checklistService = checklistService;
        }
        public async Task<bool> CompletedAsync(int examModuleId)
        {
            var checklist = await _checklistService.GetCheckListAsync(examModuleId);
            var actSystemIssues = checklist.FirstOrDefault(i => i.ItemType == ChecklistItemType.ActSystemStatus);

            // A checklist with no ActSystemStatus item counts as not completed.
            return actSystemIssues?.Completed ?? false;
        }
    }
}
