/*
 * Exam planned on the station by wave, subject and date. StationId links it to a station record.
 */
namespace ExamManagement.Application.Contracts.Models;

public class StationExam
{
    public int Id { get; set; }

    public int StationId { get; set; }

    public int WaveCode { get; set; }

    public int SubjectCode { get; set; }

    public DateTime ExamDate { get; set; }

    public DateTime CreateDate { get; set; }
}
