/*
 * Reports a Playback or Stop event for a named file of an exam module.
 */
using Audio.Application.Contracts.Enums;

namespace Audio.Application.Contracts.Models;

public class PlaybackEventArgs
{
    public int ExamModuleId { get; set; }

    public string FileName { get; set; } = null!;

    public PlaybackEvents Events { get; set; }
}
