/*
 * Passes instruction requests straight to an injected instruction source and returns the raw bytes
 * it yields for the given subject code, isOvz flag and theme, adding no logic of its own.
 */
using System;
using System.Threading.Tasks;
using Voice.Application.Contracts.Services;
using Voice.Domain.Shared.Enums;
using Voice.Domain.Shared.Services;

namespace Voice.Application.Services;

internal class InstructionService : IInstructionService
{
    private readonly IInstructionSource _source;
    
    public InstructionService(IInstructionSource source)
    {
        _source = source;
    }

    public async Task<byte[]> GetInstructionAsync(int subjectCode, bool isOvz, InstructionTheme theme)
    {
        return await _source.Get(subjectCode, isOvz, theme);
    }
}
