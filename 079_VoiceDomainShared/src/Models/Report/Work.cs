/*
 * Numbered group of report answers for ProtocolEndExamReportModel.Works; Answers starts empty.
 */
namespace Voice.Domain.Shared.Models.Report;

public class Work
{
    public Work()
    {
        Answers = new();
    }

    public int Order { get; set; }
    public List<Answer> Answers { get; set; }
}
