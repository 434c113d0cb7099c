/*
 * Row model for the auditorium list returned by GetAuditoriumListAsync. It combines selection and
 * export permission with a reason when export is forbidden, work and participant counts, a warning
 * count, and per-blank StatItem statistics. IsSummary marks a row that holds totals instead of a
 * single auditorium.
 */
using System.Text.Json.Serialization;

namespace Scan.Application.Contracts.Models;

public class ScanAuditoriumListItem
{
    public ScanAuditoriumListItem()
    {
        // Starts BlankStats as an empty list so rows can be filled without a null check; a
        // deserialized null value would still replace it.
        BlankStats = [];
    }

    public bool IsSummary { get; set; }
    public bool Selected { get; set; }
    public bool CanExport { get; set; }
    public string? ExportForbiddenReason { get; set; }

    public int Id { get; set; }
    /// <summary>
    /// Unlike ScanAuditoriumBase, Code is a non-nullable int here, so a missing code must be mapped
    /// to some value before it lands here.
    /// </summary>
    public int Code { get; set; }
    public bool IsStaff { get; set; }
    public bool OutOfKey { get; set; }
    /// <summary>
    /// JsonIgnore keeps HasScans out of System.Text.Json output and input, so it only has meaning
    /// in process and reads false after deserialization.
    /// </summary>
    [JsonIgnore]
    public bool HasScans { get; set; }

    public int? WorkCount { get; set; }
    public int? NotFullWorkCount { get; set; }

    public int? ParticipantCount { get; set; }
    public int? KimCount { get; set; }
    public int? RejectKimCount { get; set; }
    public int? DraftCount { get; set; }
    public int? Printed { get; set; }

    public int? Absence { get; set; }
    public int? Aborted { get; set; }
    public int? Deleted { get; set; }
    public int? SavedWorkCount { get; set; }
    public int? BrailleKimCount { get; set; }

    public DateTime? ExportDateTime { get; set; }

    public int? Warnings { get; set; }

    public bool IgnoreNotifications { get; set; }

    public List<StatItem> BlankStats { get; set; }
}
