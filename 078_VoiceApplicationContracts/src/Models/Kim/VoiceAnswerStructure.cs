/*
 * One answer slot within a task item, with its duration, page, audio name and a flag for the last
 * answer.
 */
namespace Voice.Application.Contracts.Models.Kim;

public class VoiceAnswerStructure
{
    public int Number { get; set; }
    public int AnswerDuration { get; set; }
    public int PageNumber { get; set; }
    public bool IsLast { get; set; }
    public string WavName { get; set; }
}
