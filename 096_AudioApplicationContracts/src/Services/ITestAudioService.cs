/*
 * Test audio: a TestOggFile, an int of Ogg info, and reading and saving an AudioDevice.
 */
using Audio.Application.Contracts.Models;
using Audio.Domain.Shared.Entities;

namespace Audio.Application.Contracts.Services;

public interface ITestAudioService
{
    Task<TestOggFile> GetAudioAsync();

    Task<int> GetOggInfoAsync();

    Task<AudioDevice> GetAudioDeviceAsync();

    Task SaveDeviceAsync(AudioDevice audioDevice);
}
