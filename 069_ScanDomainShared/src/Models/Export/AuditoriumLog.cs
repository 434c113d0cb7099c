/*
 * Export form of one auditorium change-log entry: the base counters plus expected blank counts,
 * the change time, the editor and the action type.
 */
using System;

namespace Scan.Domain.Shared.Models.Export;

public class AuditoriumLog : AuditoriumBase
{
    public virtual int RegExpected { get; set; }
    public virtual int A1Expected { get; set; }
    public virtual int A2Sh1Expected { get; set; }
    public virtual int A2Sh2Expected { get; set; }
    public virtual int DopExpected { get; set; }
    public virtual DateTime ChangeDate { get; set; }
    public virtual string Editor { get; set; }
    public virtual string ActionType { get; set; }
}
