/*
 * Subject code and name from the exam schedule service.
 */
namespace ExamManagement.Application.Contracts.Models.ExamSchedule;

public class Subject
{
    public int Code { get; set; }

    public string Name { get; set; } = null!;
}
