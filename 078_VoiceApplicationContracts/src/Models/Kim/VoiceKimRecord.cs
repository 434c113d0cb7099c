/*
 * Summary of a stored record; Id is the Guid that GetRecordAsync and ConvertAndSaveToOggAsync
 * take.
 */
namespace Voice.Application.Contracts.Models.Kim;

public class VoiceKimRecord
{
    public Guid Id { get; set; }
    public int TaskNumber { get; set; }
    public int Duration { get; set; }
}
