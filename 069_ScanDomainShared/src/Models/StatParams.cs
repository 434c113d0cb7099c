/*
 * Inputs for statistics: the subject, the auditorium code and the ScanInAuditory flag.
 */
using Scheduler.Core.Entities;

namespace Scan.Domain.Shared.Models;

public class StatParams
{
    public Subject Subject { get; set; }
    public int AuditoriumCode { get; set; }
    public bool ScanInAuditory { get; set; }
}
