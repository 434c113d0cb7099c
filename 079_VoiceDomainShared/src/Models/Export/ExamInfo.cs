/*
 * Flat exam context accepted by the AddExamInfo methods of the journal, act and protocol builders.
 * It covers module, region, MSU, station, computer, subject, date, exam and module types, reserve
 * and OVZ flags, and an auditorium code that may be null.
 */
using ExamManagement.Domain.Shared.Enums;
using Scheduler.Core.Enums;

namespace Voice.Domain.Shared.Models.Export;

/// <summary>
/// Информация об экзамене
/// </summary>
public class ExamInfo
{
    public int ExamModuleId { get; set; }
    public int RegionCode { get; set; }
    public int MsuCode { get; set; }
    public int StationCode { get; set; }
    public int ComputerNumber { get; set; }
    public int SubjectCode { get; set; }
    public string SubjectName { get; set; }
    public DateTime ExamDate { get; set; }
    public ExamType ExamType { get; set; }
    public ModuleType ModuleType { get; set; }
    public bool IsReserve { get; set; }
    public bool IsOvz { get; set; }
    public int? AuditoriumCode { get; set; }
}
