/*
 * Statistics for one auditorium: the total scan count, lists of blank, work and warning stats, and
 * the ScanStats kinds of form it requires.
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
