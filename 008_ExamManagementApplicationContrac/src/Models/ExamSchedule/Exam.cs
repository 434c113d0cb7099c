/*
 * Schedule entry given by wave and subject codes. ExamDate and AltDateTime may both be null.
 */
namespace ExamManagement.Application.Contracts.Models.ExamSchedule;

public class Exam
{
    public DateTime? ExamDate { get; set; }

    public DateTime? AltDateTime { get; set; }

    public int WaveCode { get; set; }

    public int SubjectCode { get; set; }
}
