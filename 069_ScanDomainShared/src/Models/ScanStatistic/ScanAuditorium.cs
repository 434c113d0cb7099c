/*
 * Scan statistics for one auditorium: expected blank counts, participant and printed-work figures,
 * per-type stat items and whether notifications are ignored.
 */
using ExamManagement.Domain.Shared.Enums;
using System.Collections.Generic;

namespace Scan.Domain.Shared.Models.ScanStatistic;

public class ScanAuditorium
{
    public int Id { get; set; }
    public int AuditoriumCode { get; set; }
    public int SubjectCode { get; set; }
    public string MissingRequiredForms { get; set; }
    public int? ParticipantCount { get; set; }
    public int? PrintedWorkCount { get; set; }
    public int Absence { get; set; }
    public int? Reg { get; set; }
    public int? A1 { get; set; }
    public int? A2Sh1 { get; set; }
    public int? A2Sh2 { get; set; }
    public int? Additional { get; set; }
    public bool IgnoreNotifications { get; set; }
    public List<StatItem> StatItems { get; set; }

    /// <summary>
    /// Adds up the five expected blank counts, counting each null as 0; for example, Reg 10, A1 10,
    /// A2Sh1 null, A2Sh2 5 and Additional null give 25.
    /// </summary>
    public int ExpectedBlanksCount =>
        (Reg ?? 0) + (A1 ?? 0) + (A2Sh1 ?? 0) + (A2Sh2 ?? 0) + (Additional ?? 0);

    public ModuleType ModuleType { get; set; }
}
