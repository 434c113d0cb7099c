/*
 * An audio file's name and its content as raw bytes.
 */
namespace Audio.Application.Contracts.Models;

public class OggFile
{
    public string Name { get; set; } = null!;

    public byte[] File { get; set; } = null!;
}
