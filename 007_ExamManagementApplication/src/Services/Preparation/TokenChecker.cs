/*
 * Works out whether a token certificate exists for an exam module and keeps the matching checklist
 * item's completed flag in line with that answer. CompletedAsync loads the certificate and the
 * module's checklist, finds the token-connection item, writes its status only when it differs, and
 * returns whether a certificate was found.
 */
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Application.Contracts.Services.Preparation;

namespace ExamManagement.Application.Services.Preparation;

internal class TokenChecker : ITokenChecker
{
    private readonly ITokenCertificateService _tokenCertificateService;
    private readonly IChecklistService _checklistService;

    public TokenChecker(ITokenCertificateService tokenCertificateService, IChecklistService checklistService)
    {
        _tokenCertificateService = tokenCertificateService;
        _checklistService = checklistService;
    }

    public async Task<bool> CompletedAsync(
        int examModuleId)
    {
        var tokenCert = await _tokenCertificateService
            .GetTokenCertificateAsync(examModuleId);

        var checkLists = await _checklistService
            .GetCheckListAsync(examModuleId);

        // First throws if the module's checklist has no item of this type.
        var chkItem = checkLists.First(i => i.ItemType == ChecklistItemType.ПодключениеТокенаПоЗаявкеНаВыдачуТокена);

        var isCompleted = tokenCert is not null;
        // The status is written only when it changes. For example, an item stored as not completed
        // with a certificate now present leads to SetStatusAsync(id, true).
        if (chkItem.Completed != isCompleted)
            await _checklistService.SetStatusAsync(chkItem.Id, isCompleted);

        return isCompleted;
    }
}
