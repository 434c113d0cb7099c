/*
 * Holds exam details and an end-of-exam reason set by chained Add calls. Build copies them into a
 * protocol 1501 model, using the same padded codes as the other protocol builders.
 */
using Reports.Domain.Contracts.Models;
using Scan.Domain.Shared.Contracts.ReportBuilders;
using Scan.Domain.Shared.Models.Reports;
using Shared.Application.Contracts.Enums;

namespace Scan.Domain.Oge.Reports;

internal class Protocol1501ReportModelBuilder : IProtocol1501ReportModelBuilder
{
    private ExamInfo _examInfo;
    /// <summary>
    /// Stays at the enum's zero value if AddEndExamReason is never called before Build.
    /// </summary>
    private EndExamReason _reason;

    public IProtocol1501ReportModelBuilder AddExamInfo(ExamInfo examInfo)
    {
        _examInfo = examInfo;
        return this;
    }

    public IProtocol1501ReportModelBuilder AddEndExamReason(EndExamReason reason)
    {
        _reason = reason;
        return this;
    }

    public ReportModel Build()
    {
        return new Protocol1501ReportModel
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
            CreateDate = $"{DateTime.Now:dd.MM.yyyy HH:mm:ss}",
            EndExamReason = _reason,
            ShowAbsenceReason = _examInfo.ModuleType == ExamManagement.Domain.Shared.Enums.ModuleType.Scan
        };
    }
}
