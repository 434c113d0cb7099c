using Scheduler.Core.Entities;
using Scheduler.Core.Enums;

namespace Print.Domain.Shared.Models;

/// <summary>
/// What a blank's stamps and QR carry: station, auditorium, subject and exam.
/// </summary>
public class ExamInfo
{
    public int RegionCode { get; set; }
    public int StationCode { get; set; }
    public int ComputerNumber { get; set; }
    public int AuditoriumCode { get; set; }
    public Subject Subject { get; set; }
    public DateTime ExamDate { get; set; }
    public bool IsReserve { get; set; }
    public ExamType ExamType { get; set; }
    public string ComputerUniqueHash { get; set; }
}
