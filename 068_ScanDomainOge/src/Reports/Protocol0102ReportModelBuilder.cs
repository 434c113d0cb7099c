/*
 * Collects exam details and a scanner name through chained Add calls, then Build turns them into a
 * protocol 0102 model made of padded text fields.
 */
using Reports.Domain.Contracts.Models;
using Scan.Domain.Shared.Contracts.ReportBuilders;
using Scan.Domain.Shared.Models.Reports;

namespace Scan.Domain.Oge.Reports;

internal class Protocol0102ReportModelBuilder : IProtocol0102ReportModelBuilder
{
    private string? _scannerName;
    private ExamInfo _examInfo;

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
        // Numbers are zero-padded to fixed widths: RegionCode 7 gives "07", MsuCode 5 gives "005"
        // and StationCode 12 gives "0012". The exam date becomes ddMMyyyy, and CreateDate takes
        // the local time at the moment Build runs. IsEge is true only for the Ege exam type.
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
            IsEge = _examInfo.ExamType == Scheduler.Core.Enums.ExamType.Ege,
            CreateDate = $"{DateTime.Now:dd.MM.yyyy HH:mm:ss}"
        };
    }
}
