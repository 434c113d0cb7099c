/*
 * Issues and validates the activation code of an exam module, and turns it into a file that can be
 * created, saved to a path or printed.
 */
using ExamManagement.Application.Contracts.Models;

namespace ExamManagement.Application.Contracts.Services;

public interface IExamActivationService
{
    Task<ActivationCode> GetActivationCodeAsync(int examModuleId);

    Task ValidateActivationCodeAsync(int examModuleId, string activationCode);

    Task<Shared.Application.Contracts.Models.File> CreateActivationCodeFileAsync(int examModuleId);
    
    Task SaveActivationCodeFileASync(int examModuleId, string path);
    
    Task PrintActivationCodeFileAsync(int examModuleId);
}
