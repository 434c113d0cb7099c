/*
 * Builds the paged view model for the 15 protocol report. It holds one statistics row per
 * auditorium and column totals that are recomputed from those rows. The builder collects exam
 * info, an optional scan session, the rows and the page numbers through chained Add calls. Build
 * then formats them into fixed-width strings. Two template sources name the regular and staff
 * versions of the HTML layout.
 */
using System.Collections.Generic;
using System.Linq;
using Reports.Domain.Contracts.Models;
using Scan.Domain.Extensions;
using Scan.Domain.Shared.Models.Reports;
using Scan.Domain.Shared.Contracts.ReportBuilders;
using Scan.Domain.Shared.Contracts.Reports;
using ExamManagement.Domain.Shared.Enums;
using Scheduler.Core.Enums;
using Shared.Domain.Services;

namespace Scan.Domain.Ege.Reports;

public class Protocol15ReportModel : ReportModel
{
    /// <summary>
    /// Starts with an empty list so that the totals and MismatchBlanks give 0 and false, rather
    /// than throwing, when no rows are assigned.
    /// </summary>
    public Protocol15ReportModel()
    {
        Auditoriums = new List<AuditoriumStatRow>();
    }

    public List<AuditoriumStatRow> Auditoriums { get; set; }
    /// <summary>
    /// Each total is summed anew on every read from the current Auditoriums list. For example, rows
    /// with Reg 10 and 15 give a TotalReg of 25, and any change to the list shows up in the totals.
    /// </summary>
    public int TotalReg => Auditoriums.Sum(i => i.Reg);
    public int TotalA1 => Auditoriums.Sum(i => i.A1);
    public int TotalA2Sh1 => Auditoriums.Sum(i => i.A2Sh1);
    public int TotalA2Sh2 => Auditoriums.Sum(i => i.A2Sh2);
    public int TotalDop => Auditoriums.Sum(i => i.Dop);
    public int TotalMash18 => Auditoriums.Sum(i => i.Mash18);
    public int TotalMash1302 => Auditoriums.Sum(i => i.Mash1302);
    public int TotalMash13031 => Auditoriums.Sum(i => i.Mash13031);
    public int TotalMash13033 => Auditoriums.Sum(i => i.Mash13033);
    public int TotalMash1204 => Auditoriums.Sum(i => i.Mash1204);
    public int TotalShapePpe => Auditoriums.Sum(i => i.ShapePpe);
    public int TotalShapePpeOther => Auditoriums.Sum(i => i.ShapePpeOther);
    public int TotalExportForbidden => Auditoriums.Sum(i => i.ExportForbidden);
    public int TotalBadFormat => Auditoriums.Sum(i => i.BadFormat);
    /// <summary>
    /// True as soon as any single row is flagged; false for an empty list.
    /// </summary>
    public bool MismatchBlanks => Auditoriums.Any(a => a.MismatchBlanks);
    public string BeginScan { get; set; }
    public string EndScan { get; set; }
    public int Page { get; set; }
    public int CountPage { get; set; }
}

internal class Protocol15ReportModelBuilder : IProtocol15ReportModelBuilder
{
    /// <summary>
    /// Both page numbers stay 0 unless AddPageInfo is called before Build.
    /// </summary>
    private int _currentPage;
    private int _totalPage;

    public ExamInfo ExamInfo { get; set; }
    public ScanSessionInfo ScanSessionInfo { get; set; }
    /// <summary>
    /// Must be set before Build, which enumerates it; a null value fails there.
    /// </summary>
    public IEnumerable<AuditoriumStatRow> Auditoriums { get; set; }

    public IProtocol15ReportModelBuilder AddExamInfo(ExamInfo examInfo)
    {
        ExamInfo = examInfo;
        return this;
    }

    public IProtocol15ReportModelBuilder AddScanSessionInfo(ScanSessionInfo scanSessionInfo)
    {
        ScanSessionInfo = scanSessionInfo;
        return this;
    }

    public IProtocol15ReportModelBuilder AddAuditoriums(IEnumerable<AuditoriumStatRow> auditoriums)
    {
        Auditoriums = auditoriums;
        return this;
    }

    /// <summary>
    /// Stores the page number of this sheet and the total count of sheets, which the model exposes
    /// as Page and CountPage.
    /// </summary>
    public IProtocol15ReportModelBuilder AddPageInfo(int current, int total)
    {
        _currentPage = current;
        _totalPage = total;
        return this;
    }

    public ReportModel Build()
    {
        // ExamInfo and Auditoriums are required, but ScanSessionInfo may be null. In that case
        // BeginScan and EndScan become four spaces; otherwise they are written as HHmm, so 09:05
        // gives "0905". ToList copies the rows into the model's own list once, at the moment Build
        // is called.
        return new Protocol15ReportModel
        {
            ModuleType = $"{ExamInfo.ModuleType}",
            ModuleName = ExamInfo.ModuleName,
            RegionCode = $"{ExamInfo.RegionCode:00}",
            MsuCode = $"{ExamInfo.MsuCode:000}",
            StationCode = $"{ExamInfo.StationCode:0000}",
            PositionNumber = $"{ExamInfo.ComputerNumber:000}",
            AuditoriumCode = $"{ExamInfo.AuditoriumCode:0000}",
            IsReserve = ExamInfo.IsReserve,
            SubjectType = ExamInfo.SubjectType,
            BlankSetType = ExamInfo.BlankSetType,
            SubjectCode = $"{ExamInfo.SubjectCode:00}",
            SubjectName = ExamInfo.SubjectName.ToUpper(),
            ExamDate = $"{ExamInfo.ExamDate:ddMMyyyy}",
            CreateDate = $"{DateTime.Now:dd.MM.yyyy HH:mm:ss}",
            BeginScan = ScanSessionInfo?.BeginScan.ToString("HHmm") ?? new string(' ', 4),
            EndScan = ScanSessionInfo?.EndScan.ToString("HHmm") ?? new string(' ', 4),
            Auditoriums = Auditoriums.ToList(),
            Page = _currentPage,
            CountPage = _totalPage
        };
    }
}

internal class Protocol15Source : StringResource, IProtocol15Source
{
    protected override string ResourceName => "Resources.ReportTemplates.Protocol15.html";
}

/// <summary>
/// Staff variant of the template, kept as a separate resource name next to the regular Protocol15
/// layout.
/// </summary>
internal class Protocol15StaffSource : StringResource, IProtocol15StaffSource
{
    protected override string ResourceName => "Resources.ReportTemplates.Protocol15_Staff.html";
}
