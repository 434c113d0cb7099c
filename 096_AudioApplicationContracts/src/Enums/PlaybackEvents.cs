/*
 * The two kinds of playback event a PlaybackEventArgs can carry.
 */
namespace Audio.Application.Contracts.Enums;

public enum PlaybackEvents
{
    Playback,
    Stop
}
