/*
 * Audio per exam module: whether listening is allowed, loading and unloading the audio KIM, its
 * file, and playback events with their times.
 */
using Audio.Application.Contracts.Models;

namespace Audio.Application.Contracts.Services;

public interface IAudioService
{
    Task<bool> IsListeningAllowedAsync(int examModuleId);

    Task LoadAudioKimAsync(int examModuleId);

    void UnloadAudioKim(int examModuleId);

    Task<OggFile> GetAudioAsync(int examModuleId);

    Task RegisterPlaybackEventAsync(PlaybackEventArgs args);

    Task<PlaybackInfo> GetPlaybackInfoAsync(int examModuleId);
}
