/*
 * Pair of subject code and exam date. It is internal, so it is not visible outside this assembly.
 */
namespace ExamManagement.Application.Contracts.Models;

class ExamInfo
{
    public int SubjectCode { get; set; }

    public DateTime ExamDate { get; set; }
}
