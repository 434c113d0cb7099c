/*
 * Reports whether the test-scan checklist item of an exam module is done. It takes the answer from
 * the module's test scanning info and writes it back to the checklist when the stored status
 * differs, so the checklist follows the scan state.
 */
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Application.Contracts.Services.Preparation;

using Scan.Application.Contracts.Services;
using Scan.Application.Contracts.Services.Preparation;

namespace Scan.Application.Services.Preparation;

/// <summary>
/// Проверка <see cref="ChecklistItemType.TestScan"/> элемента чек-листа. 
/// </summary>
internal class TestScanChecker(
	IChecklistService checklistService,
	ITestScanService testScanInfoService
)
	: ITestScanChecker
{
	private readonly IChecklistService _checklistService = checklistService;
	private readonly ITestScanService _testScanInfoService = testScanInfoService;

	public async Task<bool> CompletedAsync(int examModuleId)
	{
		var testScanInfo = await _testScanInfoService.GetTestScanningInfoAsync(examModuleId);
		// First throws if the module's checklist has no TestScan item.
		var item = (await _checklistService.GetCheckListAsync(examModuleId))
			.First(i => i.ItemType == ChecklistItemType.TestScan);

		// A module with no test scanning info counts as not completed.
		var completed = testScanInfo?.Completed ?? false;

		if (item.Completed != completed)
		{
			await _checklistService.SetStatusAsync(item.Id, completed);
		}

		return completed;
	}
}
