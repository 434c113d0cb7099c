/*
 * Playback times for one exam module's file; first, last and stop are nullable and may be absent.
 */
namespace Audio.Application.Contracts.Models;

public class PlaybackInfo
{
    public int ExamModuleId { get; set; }

    public string FileName { get; set; } = null!;

    public DateTime? FirstPlaybackTime { get; set; }

    public DateTime? LastPlaybackTime { get; set; }

    public DateTime? StopPlaybackTime { get; set; }
}
