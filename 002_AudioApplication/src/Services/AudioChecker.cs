/*
 * Works out whether an exam module's audio-device checklist item is done, based on whether audio
 * equipment has been saved. It also writes that result back to the checklist.
 */
using Audio.Application.Contracts.Services;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Application.Contracts.Services.Preparation;

namespace Audio.Application.Services;

internal class AudioChecker : IAudioChecker, IChecklistItemChecker
{
    private readonly IChecklistService _checklistService;
    private readonly IEquipmentService _equipmentService;

    public AudioChecker(IChecklistService checklistService, 
        IEquipmentService equipmentService)
    {
        _checklistService = checklistService;
        _equipmentService = equipmentService;
    }

    public async Task<bool> CompletedAsync(int examModuleId)
    {
        var items = await _checklistService.GetCheckListAsync(examModuleId);
        var audioDevice = await _equipmentService.GetEquipmentAsync(EquipmentType.AudioDevice);
        // A module whose checklist has no audio-device item counts as not completed, and its
        // status is left unchanged.
        var cheklistItem = items.FirstOrDefault(i => i.ItemType == ChecklistItemType.AudioDevice);
        if (cheklistItem is null)
        {
            return false;
        }

        // Any saved audio equipment record is enough to complete the item.
        var completed = audioDevice is not null;
        // The status is written only when it changes, so repeated checks do not rewrite an
        // unchanged value.
        if (cheklistItem.Completed != completed)
        {
            await _checklistService.SetStatusAsync(cheklistItem.Id, completed);
        }

        return completed;
    }
}
