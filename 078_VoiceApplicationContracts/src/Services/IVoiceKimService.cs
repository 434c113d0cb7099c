/*
 * Handles KIM work per exam module: loading and unloading a package, finding KIMs, per-KIM speaker
 * and melody settings, reading the KIM structure, PDF, audio and texts, saving records whole or in
 * chunks, and marking exam start, end and cleanup. Most calls are keyed by examModuleId and
 * kimNumber, while stored records are addressed by the Guid in VoiceKimRecord.Id. File is the
 * shared File model, not System.IO.File.
 */
using Voice.Application.Contracts.Models;
using Voice.Application.Contracts.Models.Kim;
using TextResource = Voice.Application.Contracts.Models.TextRes.TextResource;
using File = Shared.Application.Contracts.Models.File;

namespace Voice.Application.Contracts.Services;

public interface IVoiceKimService
{
    /// <summary>
    /// IsKimLoaded, LoadInternetPackageAsync and UnloadInternetPackage are keyed by examModuleId
    /// alone, with no KIM number.
    /// </summary>
    bool IsKimLoaded(int examModuleId);
    Task LoadInternetPackageAsync(int examModuleId);
    void UnloadInternetPackage(int examModuleId);
    Task<VoiceKimInfo> AddOrGetTechKimAsync(int examModuleId);
    Task<VoiceKimInfo> FindKimAsync(int examModuleId, string regNumber);
    bool HasWav(int examModuleId, string regNumber);
    Task SetSpeakerVolumeAsync(int examModuleId, string kimNumber, float speakerVolume);
    Task<float> GetSpeakerVolumeAsync(int examModuleId, string kimNumber);
    Task SetBackgroundMelodySettingsAsync(int examModuleId, string kimNumber, BackgroundMelodySettings bgMelodySettings);
    Task<BackgroundMelodySettings> GetBackgroundMelodySettingsAsync(int examModuleId, string kimNumber);
    Task SaveRecordAsync(int examModuleId, string kimNumber, VoiceRecord record);
    VoiceKimStructure ReadKimStructure(int examModuleId, string kimNumber);
    File GetKimPdf(int examModuleId, string kimNumber);
    File GetKimAudio(int examModuleId, string kimNumber, int taskNumber, string fileName);
    Task<File> GetSoundAccompanimentAsync(SoundAccompanimentArgs args);
    Task<TextResource> GetTextResourceAsync(int examModuleId, string kimNumber);
    /// <summary>
    /// answersOnly defaults to false, so callers that leave it out pass false.
    /// </summary>
    Task<List<VoiceKimRecord>> GetRecordsAsync(int examModuleId, string kimNumber, bool answersOnly = false);
    Task<VoiceKimRecord> GetKimNumberRecordInfoAsync(int examModuleId, string kimNumber);
    Task<File> GetKimNumberAsync(int examModuleId, string kimNumber);
    Task ConvertAndSaveToOggAsync(Guid recordId);
    Task<bool> HasTechKimRecordsAsync(int examModuleId);
    Task<File> GetRecordAsync(Guid recordId);
    Task SetEndExamDateTimeAsync(int examModuleId, string kimNumber);
    Task SetBeginExamDateTimeAsync(int examModuleId, string kimNumber);
    Task SetAudioInDeviceNameAsync(int examModuleId, string kimNumber, string audioInDeviceName);
    /// <summary>
    /// Chunk saves take an isLastChunk flag alongside the VoiceRecord, whose ChunkIndex holds the
    /// chunk position.
    /// </summary>
    Task SaveRecordChunkAsync(int examModuleId, string kimNumber, bool isLastChunk, VoiceRecord record);
    Task ClearExamDataAsync(int examModuleId);
}
