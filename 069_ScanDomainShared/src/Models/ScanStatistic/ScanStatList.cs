/*
 * Groups an auditorium's statistics into lists of blanks, works and warnings, with a total scan
 * count and the required form types.
 */
using Scan.Domain.Shared.Enums;
using System.Collections.Generic;

namespace Scan.Domain.Shared.Models.ScanStatistic;

public class ScanStatList
{
    public int AuditoriumCode { get; set; }
    public int TotalScanCount { get; set; }
    public List<StatItem> Blanks { get; set; }
    public List<StatItem> Works { get; set; }
    public List<StatItem> Warnings { get; set; }
    public List<ScanStats> RequiredForms { get; set; }
}
