namespace Voice.Domain.Shared.Entities;

/// <summary>
/// Файл формата WEBM
/// </summary>
public class WebmFile : VoiceFile
{
    public WebmFile()
    {
        ContentType = "audio/webm";
    }
}
