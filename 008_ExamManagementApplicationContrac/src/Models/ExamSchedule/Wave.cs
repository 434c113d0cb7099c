/*
 * Wave code and name from the exam schedule service.
 */
namespace ExamManagement.Application.Contracts.Models.ExamSchedule;

public class Wave
{
    public int Code { get; set; }

    public string Name { get; set; } = null!;
}
