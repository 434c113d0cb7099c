/*
 * Creates, reads, resets and deletes the checklist of an exam module. Items are marked done by
 * item Id, by ChecklistItemType, or in bulk.
 */
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;

namespace ExamManagement.Application.Contracts.Services;

public interface IChecklistService
{
    Task<List<ChecklistItem>> GetCheckListAsync(int examModuleId);

    Task DeleteCheckListAsync(int examModuleId);

    Task<ChecklistItem> SetStatusAsync(int checkItemId, bool completed);

    Task<ChecklistItem> SetStatusAsync(int examModuleId, ChecklistItemType itemType, bool completed);

    Task ResetChecklistAsync(int examModuleId);

    /// <summary>
    /// Keyed by internet package Id, not by exam module Id.
    /// </summary>
    Task GenerateChecklistsAsync(int internetPackageId);

    /// <summary>
    /// The bulk form takes CheckListItemState pairs and returns a list of ChecklistItem.
    /// </summary>
    Task<List<ChecklistItem>> SetStatusAsync(int examModuleId, List<CheckListItemState> items);

    Task CreateCheckListAsync(int examModuleId);
}
