/*
 * Background melody file of a KIM structure; FileId may be null.
 */
namespace Voice.Domain.Shared.Models.Kim;

public class KimAudio
{
    public int? FileId { get; set; }
    public string Name { get; set; }
    public byte[] Data { get; set; }
}
