/*
 * Holds the auditorium fields shared by ScanAuditorium and ScanAuditoriumLog, so a log entry
 * records the same counters as the live auditorium.
 */
namespace Scan.Application.Contracts.Models;

public class ScanAuditoriumBase
{
    public int Id { get; set; }
    public int? Code { get; set; }
    public bool OutOfKey { get; set; }
    /// <summary>
    /// These counters are nullable, so a value that was never set can be told apart from a real
    /// zero.
    /// </summary>
    public int? Printed { get; set; }
    public int? ParticipantCount { get; set; }
    public int? KimCount { get; set; }
    public int? RejectKimCount { get; set; }
    public int? DraftCount { get; set; }
    public int? Absence { get; set; }
    public int? Aborted { get; set; }
    public int? Deleted { get; set; }
    public int? Reg { get; set; }
    public int? A1 { get; set; }
    public int? A2Sh1 { get; set; }
    public int? A2Sh2 { get; set; }
    public int? Additional { get; set; }
    public int? SavedWorkCount { get; set; }
    public int? BrailleKimCount { get; set; }
}
