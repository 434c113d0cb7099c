/*
 * Decides whether the test-copy step of an exam module is done, judging by the latest test-print
 * record. It then brings the checklist's TestCopy item in line with that answer. The print record
 * is the source of truth, and the checklist is only written when it disagrees.
 */
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Application.Contracts.Services.Preparation;
using Print.Application.Contracts.Models;
using Print.Application.Contracts.Services;
using Print.Application.Contracts.Services.Preparation;
using System.Linq;
using System.Threading.Tasks;
using static Print.Domain.Shared.Entities.TestPrint;

namespace Print.Application.Services.Preparation
{
    internal class TestPrintChecker : ITestPrintChecker
    {
        private readonly IChecklistService _checklistService;
        private readonly ITestPrintInfoService _testPrintInfoService;

        public TestPrintChecker(IChecklistService checklistService, ITestPrintInfoService testPrintInfoService)
        {
            _checklistService = checklistService;
            _testPrintInfoService = testPrintInfoService;
        }

        public async Task<bool> CompletedAsync(int examModuleId)
        {
            var testPrintInfo = await _testPrintInfoService.GetAsync(examModuleId);
            var checklist = await _checklistService.GetCheckListAsync(examModuleId);
            // First throws if the checklist has no TestCopy item; unlike the protocol checker, a
            // missing item is not treated as false.
            var checklistItem = checklist.First(i => i.ItemType == ChecklistItemType.TestCopy);

            // GetAsync returns the newest record by PrintDate, so only the most recent test print
            // counts. With no record at all the step is not completed.
            bool completed = testPrintInfo?.Success ?? false;
            // Writing only on a mismatch skips redundant status updates. It also clears a
            // previously ticked item once the latest print is no longer successful.
            if (checklistItem.Completed != completed) 
                await _checklistService.SetStatusAsync(checklistItem!.Id, completed);
            return completed;
        }

    }
}
