/*
 * Extends the shared auditorium counters with an ignore-notifications flag, flags for which form
 * groups are required, and an optional export time.
 */
namespace Scan.Application.Contracts.Models;

public class ScanAuditorium : ScanAuditoriumBase
{
    public bool IgnoreNotifications { get; set; }
    public bool RegRequired { get; set; }
    public bool A1Required { get; set; }
    public bool A2Required { get; set; }
    public bool DopRequired { get; set; }
    public DateTime? ExportTime { get; set; }
}
