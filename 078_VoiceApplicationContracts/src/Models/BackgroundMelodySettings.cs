/*
 * Background melody choice, a file name plus a float volume, read and written per KIM through
 * IVoiceKimService.
 */
namespace Voice.Application.Contracts.Models;

public class BackgroundMelodySettings
{
    public string FileName { get; set; }
    public float Volume { get; set; }
}
