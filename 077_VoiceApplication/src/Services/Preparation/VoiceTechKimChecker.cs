/*
 * Decides whether an exam module's Passport checklist step is done, using whether the voice KIM
 * service reports tech KIM records for that module, and keeps the stored checklist status in line
 * with that result.
 */
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Application.Contracts.Services.Preparation;
using System.Diagnostics.CodeAnalysis;
using Voice.Application.Contracts.Services;
using Voice.Application.Contracts.Services.Preparation;

namespace Voice.Application.Services.Preparation;

[ExcludeFromCodeCoverage]
internal class VoiceTechKimChecker : IVoiceTechKimChecker, IChecklistItemChecker
{
    private readonly IChecklistService _checklistService;
    private readonly IVoiceKimService _voiceKimService;

    public VoiceTechKimChecker(IChecklistService checklistService, IVoiceKimService voiceKimService)
    {
        _checklistService = checklistService;
        _voiceKimService = voiceKimService;
    }

    public async Task<bool> CompletedAsync(int examModuleId)
    {
        var hasTechRecords = await _voiceKimService.HasTechKimRecordsAsync(examModuleId);
        var item = (await _checklistService.GetCheckListAsync(examModuleId))
            .First(i => i.ItemType == ChecklistItemType.Passport);
        
        var completed = hasTechRecords;
        // The status is written only when it differs, so repeated checks cause no extra writes.
        if (item.Completed != completed)
            await _checklistService.SetStatusAsync(item.Id, completed);

        return completed;
    }
}
