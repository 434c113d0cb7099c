/*
 * Checks an activation code for an exam module and scan auditorium exam, returning whether it
 * passes.
 */
namespace Scan.Application.Contracts.Services;

public interface IActivationCodeService
{
    Task<bool> VerifyAsync(int examModuleId, int scanAuditoriumExamId, string activationCode);
}
