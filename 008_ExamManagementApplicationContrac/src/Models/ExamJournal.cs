/*
 * Journal record that holds only its creation time, used by IFinishExamService.
 */
namespace ExamManagement.Application.Contracts.Models;

public class ExamJournal
{
    public DateTime CreateDate { get; set; }
}
