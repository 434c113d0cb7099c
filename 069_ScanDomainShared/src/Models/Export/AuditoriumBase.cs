/*
 * Counters shared by auditorium export data, used as the base of both the auditorium record and
 * its change-log entries.
 */
using System.Text.Json.Serialization;

namespace Scan.Domain.Shared.Models.Export;

public class AuditoriumBase
{
    public virtual int AuditoriumCode { get; set; }

    /// <summary>
    /// JsonIgnore always leaves OutOfKey out of the serialised JSON.
    /// </summary>
    [JsonIgnore]
    public virtual bool OutOfKey { get; set; }

    public virtual int ParticipantCount { get; set; }

    /// <summary>
    /// The only nullable counter in this class, so a missing value is written as null rather than
    /// 0.
    /// </summary>
    public virtual int? PrintedSetCount { get; set; }
    public virtual int KimCount { get; set; }
    public virtual int RejectKimCount { get; set; }
    public virtual int DraftCount { get; set; }
    public virtual int SavedWorkCount { get; set; }
    public virtual int BrailleKimCount { get; set; }
    public virtual int Absence { get; set; }
    public virtual int Aborted { get; set; }
    public virtual int Deleted { get; set; }
}
