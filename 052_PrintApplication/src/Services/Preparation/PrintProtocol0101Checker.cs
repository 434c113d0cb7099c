/*
 * Reports whether the PrintProtocol0101 checklist item of an exam module is marked completed. It
 * reads the module's checklist from the checklist service and never changes it.
 */
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Application.Contracts.Services.Preparation;
using System.Linq;
using System.Threading.Tasks;
using ExamManagement.Application.Contracts.Models;
using Print.Application.Contracts.Services.Preparation;
using Print.Application.Contracts.Services;
using Print.Application.Contracts.Models;

namespace Print.Application.Services.Preparation
{
    internal class PrintProtocol0101Checker : IPrintProtocol0101Checker
    {
        private readonly IChecklistService _checklistService;

        public PrintProtocol0101Checker(IChecklistService checklistService)
        {
            _checklistService = checklistService;
        }

        /// <summary>
        /// Gets a fresh checklist on each call, so the answer follows the current stored state.
        /// </summary>
        public async Task<bool> CompletedAsync(int examModuleId)
        {
            var checklist = await _checklistService.GetCheckListAsync(examModuleId);
            var checklistItem = checklist.FirstOrDefault(i => i.ItemType == ChecklistItemType.PrintProtocol0101);
            // If the checklist has no PrintProtocol0101 item, the step counts as not completed
            // rather than failing.
            return checklistItem?.Completed ?? false;
        }
    }
}
