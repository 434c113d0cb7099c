/*
 * Middle level of the KIM structure: one task item with its preparation duration, page, audio name
 * and answer slots.
 */
namespace Voice.Application.Contracts.Models.Kim;

public class VoiceTaskItemStructure
{
    public int Number { get; set; }
    public int PreparationDuration { get; set; }
    public int PageNumber { get; set; }
    public string WavName { get; set; }
    public List<VoiceAnswerStructure> Answers { get; set; }
}
