// Replaces part of the outside Kim library: an audio (or attachment) file of a KIM.
namespace Kim.Integrations.KimInterface;

public interface IVoiceKimWav
{
    string Name { get; }
    byte[] Data { get; }
}

public class VoiceKimWav : IVoiceKimWav
{
    public string Name { get; set; }
    public byte[] Data { get; set; }
}
