/*
 * An audio output device by display and system name, with volume.
 */
namespace Audio.Application.Contracts.Models;

public class AudioDevice
{
    public string Name { get; set; } = null!;

    public string SysName { get; set; } = null!;

    public double Volume { get; set; }
}
