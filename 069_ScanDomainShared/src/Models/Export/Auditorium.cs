/*
 * Export view of an auditorium that adds expected blank counts, actual blank counts and
 * notification and work totals to AuditoriumBase.
 */
using System.Text.Json.Serialization;

namespace Scan.Domain.Shared.Models.Export;

public class Auditorium : AuditoriumBase
{
    public virtual int ExpectedReg { get; set; }
    public virtual int ExpectedA1 { get; set; }
    public virtual int ExpectedA2Sh1 { get; set; }
    public virtual int ExpectedA2Sh2 { get; set; }
    public virtual int ExpectedDop { get; set; }
    public virtual bool IgnoreNotifications { get; set; }
    public virtual int FullWorkCount { get; set; }
    public virtual int ShapePpeCount { get; set; }
    public virtual int VedCount { get; set; }

    /// <summary>
    /// System.Text.Json leaves Reg out when it equals 0, its default; no other count in this class
    /// has that condition.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public virtual int Reg { get; set; }

    public virtual int A1 { get; set; }

    public virtual int A2Sh1 { get; set; }

    public virtual int A2Sh2 { get; set; }

    public virtual int Dop { get; set; }
}
