/*
 * Empty marker over IChecklistItemChecker, so IVoiceTechKimChecker resolves as its own checker.
 */
using ExamManagement.Application.Contracts.Services.Preparation;

namespace Voice.Application.Contracts.Services.Preparation;

public interface IVoiceTechKimChecker : IChecklistItemChecker
{
}
