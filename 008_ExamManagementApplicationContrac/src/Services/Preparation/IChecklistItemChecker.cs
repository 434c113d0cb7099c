/*
 * Asynchronously reports completion for an exam module.
 */
namespace ExamManagement.Application.Contracts.Services.Preparation;

public interface IChecklistItemChecker
{
    Task<bool> CompletedAsync(int examModuleId);
}
