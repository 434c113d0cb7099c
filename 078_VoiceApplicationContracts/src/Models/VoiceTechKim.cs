/*
 * Stored tech-check settings for an exam module, read, saved and removed through
 * IVoiceTechKimService; the quality and device fields are strings, and the record carries an
 * update timestamp.
 */
namespace Voice.Application.Contracts.Models;

public class VoiceTechKim
{
    public int Id { get; set; }
    public string QualityDisplay { get; set; }
    public string QualityMelody { get; set; }
    public string QualitySpeak { get; set; }
    public string Noise { get; set; }
    public string Interop { get; set; }
    public string Volume { get; set; }
    public string BackGroundMelody { get; set; }
    public DateTime UpdateDateTime { get; set; }
}
