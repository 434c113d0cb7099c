/*
 * Activation code text plus a reserve-auditorium flag, as returned by
 * IExamActivationService.GetActivationCodeAsync.
 */
namespace ExamManagement.Application.Contracts.Models;

public class ActivationCode
{
    public bool IsReserveAuditorium { get; set; }

    public string Code { get; set; } = null!;
}
