namespace Voice.Domain.Shared.Entities;

/// <summary>
/// Файл формата OGG
/// </summary>
public class OggFile : VoiceFile
{
    public OggFile()
    {
        ContentType = "audio/ogg";
    }
}
