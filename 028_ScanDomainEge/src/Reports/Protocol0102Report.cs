/*
 * Assembles the view model for the 0102 protocol report from exam details plus a scanner name, and
 * names the HTML template it is rendered with. The builder is filled through chained Add calls,
 * and Build then turns the stored values into fixed-width strings.
 */
using Reports.Domain.Contracts.Models;
using Scan.Domain.Shared.Models.Reports;
using Scan.Domain.Shared.Contracts.ReportBuilders;
using Scan.Domain.Shared.Contracts.Reports;
using Scheduler.Core.Enums;
using Shared.Domain.Services;

namespace Scan.Domain.Ege.Reports;

public class Protocol0102ReportModel : ReportModel
{
    public string Scanner { get; set; }
}


internal class Protocol0102ReportModelBuilder : IProtocol0102ReportModelBuilder
{
    /// <summary>
    /// Stays null until AddExamInfo is called; Build dereferences it without a check, so
    /// AddExamInfo must come first.
    /// </summary>
    private ExamInfo _examInfo;
    private string _scannerName;


    public IProtocol0102ReportModelBuilder AddExamInfo(ExamInfo examInfo)
    {
        _examInfo = examInfo;
        return this;
    }

    public IProtocol0102ReportModelBuilder AddScanner(string scannerName)
    {
        _scannerName = scannerName;
        return this;
    }

    public ReportModel Build()
    {
        // Numeric codes are zero-padded to fixed widths: for example RegionCode 7 gives "07",
        // MsuCode 12 gives "012" and StationCode 34 gives "0034". ExamDate is written as ddMMyyyy,
        // and CreateDate uses the local clock at the moment Build runs.
        return new Protocol0102ReportModel
        {
            ModuleType = $"{_examInfo.ModuleType}",
            ModuleName = _examInfo.ModuleName,
            RegionCode = $"{_examInfo.RegionCode:00}",
            MsuCode = $"{_examInfo.MsuCode:000}",
            StationCode = $"{_examInfo.StationCode:0000}",
            PositionNumber = $"{_examInfo.ComputerNumber:000}",
            IsReserve = _examInfo.IsReserve,
            SubjectCode = $"{_examInfo.SubjectCode:00}",
            SubjectName = _examInfo.SubjectName.ToUpper(),
            ExamDate = $"{_examInfo.ExamDate:ddMMyyyy}",
            Scanner = _scannerName,
            IsEge = _examInfo.ExamType == ExamType.Ege,
            CreateDate = $"{DateTime.Now:dd.MM.yyyy HH:mm:ss}",
        };
    }
}

internal class Protocol0102Source : StringResource, IProtocol0102Source
{
    /// <summary>
    /// Gives the inherited StringResource base the resource name of this protocol's HTML template.
    /// </summary>
    protected override string ResourceName => "Resources.ReportTemplates.Protocol0102.html";
}
