/*
 * Checks an activation code for an auditorium in an exam module and returns true when it is
 * accepted.
 */
namespace Scan.Application.Contracts.Services;

public interface IActivationCodeService
{
    Task<bool> VerifyAsync(int examModuleId, int scanAuditoriumExamId, string activationCode);
}
