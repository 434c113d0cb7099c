/*
 * An audio check that is a checklist item checker, adding no members.
 */
using ExamManagement.Application.Contracts.Services.Preparation;

namespace Audio.Application.Contracts.Services;

public interface IAudioChecker : IChecklistItemChecker
{
}
