/*
 * Auditorium summary inside VoicePackage. Answers starts empty and is left out of System.Text.Json
 * output, so only the code and the counts are serialized.
 */
using System.Text.Json.Serialization;

namespace Voice.Domain.Shared.Models;

public class VoiceAuditorium
{
    public VoiceAuditorium()
    {
        Answers = new List<VoiceAnswer>();
    }

    public int AuditoriumCode { get; set; }
    public int WorkCount { get; set; }
    public int? ParticipantCount { get; set; }

    [JsonIgnore]
    public List<VoiceAnswer> Answers { get; set; }
}
