/*
 * Returns instruction bytes for a subject, selected also by the isOvz flag and an
 * InstructionTheme.
 */
using Voice.Domain.Shared.Enums;

namespace Voice.Application.Contracts.Services;

public interface IInstructionService
{
    Task<byte[]> GetInstructionAsync(int subjectCode, bool isOvz, InstructionTheme theme);
}
