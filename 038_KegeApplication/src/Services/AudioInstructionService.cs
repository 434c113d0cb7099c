/*
 * Returns the audio instruction bytes by awaiting the injected source, with no caching or
 * transformation added here.
 */
using Kege.Application.Contracts.Services;
using Kege.Domain.Shared.Services;

namespace Kege.Application.Services;

internal class AudioInstructionService : IAudioInstructionService
{
    private readonly IAudioInstructionSource _source;

    public AudioInstructionService(IAudioInstructionSource source)
    {
        _source = source;
    }

    public async Task<byte[]> GetInstructionAsync()
    {
        return await _source.Get();
    }
}
