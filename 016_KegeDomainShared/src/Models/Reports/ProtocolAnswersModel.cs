/*
 * Report data for an answers protocol, with variant numbers, counts, the checksum and the
 * agreement date, plus one ProtocolQuestion per task.
 */
using Kim.Integrations.Enums;

namespace Kege.Domain.Shared.Models.Reports;

public class ProtocolAnswersModel
{
    public string ExamDate { get; set; }
    public string KimNumber { get; set; }
    public string RegistrationNumber { get; set; }
    public int AnswersCount { get; set; }
    public int QuestionsCount { get; set; }
    public string CheckSum { get; set; }
    public string AgreementDate { get; set; }

    public List<ProtocolQuestion> Questions { get; set; }
}

/// <summary>
/// A task's number, answer type, answer text and answer count; AnswerType here comes from
/// Kim.Integrations.Enums.
/// </summary>
public class ProtocolQuestion
{
    public int Number { get; set; }
    public AnswerType AnswerType { get; set; }
    public string Answer { get; set; }
    public int AnswersCount { get; set; }
}
