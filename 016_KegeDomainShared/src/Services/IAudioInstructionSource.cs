/*
 * Supplies audio instruction content as bytes, read asynchronously.
 */
namespace Kege.Domain.Shared.Services;

public interface IAudioInstructionSource
{
    public Task<byte[]> Get();
}
