/*
 * Gathers exam details, an optional scan session, auditorium rows and page numbers through chained
 * Add calls, then Build assembles a protocol 15 model from them. Each Add call overwrites its
 * earlier value, so the latest rows and page numbers are the ones a later Build uses.
 */
using Reports.Domain.Contracts.Models;
using Scan.Domain.Shared.Contracts.ReportBuilders;
using Scan.Domain.Shared.Models.Reports;

namespace Scan.Domain.Oge.Reports;

internal class Protocol15ReportModelBuilder : IProtocol15ReportModelBuilder
{
    private int _totalPage;
    private int _currentPage;

    public ExamInfo ExamInfo { get; set; }
    public ScanSessionInfo? ScanSessionInfo { get; set; }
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
    /// Both page values stay 0 if this method is not called before Build.
    /// </summary>
    public IProtocol15ReportModelBuilder AddPageInfo(int current, int total)
    {
        _currentPage = current;
        _totalPage = total;
        return this;
    }

    public ReportModel Build()
    {
        var protocol15 = new Protocol15ReportModel
        {
            ModuleType = $"{ExamInfo.ModuleType}",
            ModuleName = ExamInfo.ModuleName,
            RegionCode = $"{ExamInfo.RegionCode:00}",
            MsuCode = $"{ExamInfo.MsuCode:000}",
            StationCode = $"{ExamInfo.StationCode:0000}",
            PositionNumber = $"{ExamInfo.ComputerNumber:000}",
            IsReserve = ExamInfo.IsReserve,
            SubjectCode = $"{ExamInfo.SubjectCode:00}",
            SubjectName = ExamInfo.SubjectName.ToUpper(),
            SubjectType = ExamInfo.SubjectType,
            BlankSetType = ExamInfo.BlankSetType,
            ExamDate = $"{ExamInfo.ExamDate:ddMMyyyy}",
            CreateDate = $"{DateTime.Now:dd.MM.yyyy HH:mm:ss}"
        };

        // A missing session yields four spaces instead of HHmm, which keeps the field width. A
        // session starting at 9:05 gives "0905".
        protocol15.BeginScan = ScanSessionInfo?.BeginScan.ToString("HHmm") ?? new string(' ', 4);

        protocol15.EndScan = ScanSessionInfo?.EndScan.ToString("HHmm") ?? new string(' ', 4);

        // Materializing the rows here takes a snapshot, so the model does not re-run a lazy
        // sequence each time a total is read.
        protocol15.Auditoriums = Auditoriums.ToList();

        protocol15.Page = _currentPage;
        protocol15.CountPage = _totalPage;
        return protocol15;
    }
}
