/*
 * Per-recording entry in ParticipantWork.Answers: KIM number, recording start and end, and a
 * failure flag.
 */
namespace Voice.Domain.Shared.Models.Export;

/// <summary>
/// Запись ответа участника
/// </summary>
public class Answer
{
    public string KimNumber { get; set; }
    public DateTime StartRecord { get; set; }
    public DateTime EndRecord { get; set; }
    public bool IsFail { get; set; }
}
