/*
 * Statistics for one auditorium: the total scan count, StatItem lists for blanks, works and
 * warnings, and the ScanStats categories it requires. The lists have no initializer, so they may
 * be null.
 */
namespace Scan.Application.Contracts.Models;

public class ScanStatList
{
    public int AuditoriumCode { get; set; }
    public int TotalScanCount { get; set; }
    public List<StatItem> Blanks { get; set; }
    public List<StatItem> Works { get; set; }
    public List<StatItem> Warnings { get; set; }
    public List<Enums.ScanStats> RequiredForms { get; set; }
}
