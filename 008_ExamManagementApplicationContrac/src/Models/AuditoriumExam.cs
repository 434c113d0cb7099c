/*
 * Link row that joins an auditorium Id to an exam Id.
 */
namespace ExamManagement.Application.Contracts.Models;

public class AuditoriumExam
{
    public int Id { get; set; }

    public int AuditoriumId { get; set; }

    public int ExamId { get; set; }
}
