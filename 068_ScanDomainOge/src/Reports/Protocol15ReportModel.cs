/*
 * Protocol 15 report model that carries per-auditorium statistic rows, page numbering, and scan
 * start and end times. Its column totals are computed from the rows.
 */
using Reports.Domain.Contracts.Models;
using Scan.Domain.Shared.Models.Reports;

namespace Scan.Domain.Oge.Reports;

public class Protocol15ReportModel : ReportModel
{
    public Protocol15ReportModel()
    {
        // Starting with an empty list lets every total read as 0 and MismatchBlanks read as false
        // before any rows are assigned.
        Auditoriums = new List<AuditoriumStatRow>();
    }

    public List<AuditoriumStatRow> Auditoriums { get; set; }

    /// <summary>
    /// Each total is recalculated from the current rows on every read, so it follows any later
    /// change to Auditoriums.
    /// </summary>
    public int TotalReg => Auditoriums.Sum(i => i.Reg);

    public int TotalA1 => Auditoriums.Sum(i => i.A1);

    public int TotalA2Sh1 => Auditoriums.Sum(i => i.A2Sh1);

    public int TotalA2Sh2 => Auditoriums.Sum(i => i.A2Sh2);

    public int TotalDop => Auditoriums.Sum(i => i.Dop);

    public int TotalMash18 => Auditoriums.Sum(i => i.Mash18);

    public int TotalMash1204 => Auditoriums.Sum(i => i.Mash1204);

    public int TotalShapePpe => Auditoriums.Sum(i => i.ShapePpe);

    public int TotalShapePpeOther => Auditoriums.Sum(i => i.ShapePpeOther);

    public int TotalExportForbidden => Auditoriums.Sum(i => i.ExportForbidden);

    public int TotalBadFormat => Auditoriums.Sum(i => i.BadFormat);

    public bool MismatchBlanks => Auditoriums.Any(a => a.MismatchBlanks);

    public string? BeginScan { get; set; }

    public string? EndScan { get; set; }

    public int Page { get; set; }

    public int CountPage { get; set; }
}
