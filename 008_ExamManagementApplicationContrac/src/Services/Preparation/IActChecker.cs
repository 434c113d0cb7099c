/*
 * Adds no members to IChecklistItemChecker; only its own type sets this checker apart.
 */
namespace ExamManagement.Application.Contracts.Services.Preparation;

public interface IActChecker : IChecklistItemChecker
{
}
