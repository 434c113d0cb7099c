/*
 * Produces the view model for the 1501 protocol report, which carries the reason an exam was
 * ended. Callers set the exam info and the reason through chained Add calls, then call Build.
 * Build formats the codes into fixed-width strings and works out whether the absence reason should
 * be shown.
 */
using Reports.Domain.Contracts.Models;
using Scan.Domain.Shared.Models.Reports;
using Scan.Domain.Shared.Contracts.ReportBuilders;
using Scan.Domain.Shared.Contracts.Reports;
using ExamManagement.Domain.Shared.Enums;
using Scheduler.Core.Enums;
using Shared.Application.Contracts.Enums;
using Shared.Domain.Services;

namespace Scan.Domain.Ege.Reports;

internal class Protocol1501ReportModel : ReportModel
{
    public bool ShowAbsenceReason { get; set; }
    /// <summary>
    /// The end reason passed to AddEndExamReason; if that call is skipped, Build copies the enum's
    /// default value.
    /// </summary>
    public EndExamReason EndExamReason { get; set; }
}


internal class Protocol1501ReportModelBuilder : IProtocol1501ReportModelBuilder
{
    private ExamInfo _examInfo;
    private EndExamReason _reason;

    /// <summary>
    /// Required before Build, which dereferences the stored ExamInfo without a null check.
    /// </summary>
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
        // AuditoriumCode keeps a width of four characters either way: a code of 7 becomes "0007",
        // and a null code becomes four spaces. ShowAbsenceReason is true only when the module type
        // is Region.
        return new Protocol1501ReportModel
        {
            ModuleType = $"{_examInfo.ModuleType}",
            ModuleName = _examInfo.ModuleName,
            RegionCode = $"{_examInfo.RegionCode:00}",
            MsuCode = $"{_examInfo.MsuCode:000}",
            StationCode = $"{_examInfo.StationCode:0000}",
            PositionNumber = $"{_examInfo.ComputerNumber:000}",
            AuditoriumCode = _examInfo.AuditoriumCode is not null ? $"{_examInfo.AuditoriumCode:0000}" : new string(' ', 4),
            IsReserve = _examInfo.IsReserve,
            SubjectCode = $"{_examInfo.SubjectCode:00}",
            SubjectName = _examInfo.SubjectName.ToUpper(),
            ExamDate = $"{_examInfo.ExamDate:ddMMyyyy}",
            CreateDate = $"{DateTime.Now:dd.MM.yyyy HH:mm:ss}",
            EndExamReason = _reason,
            ShowAbsenceReason = _examInfo.ModuleType == ModuleType.Region
        };
    }
}

internal class Protocol1501Source : StringResource, IProtocol1501Source
{
    /// <summary>
    /// Supplies the resource name of the 1501 HTML template to the StringResource base.
    /// </summary>
    protected override string ResourceName => "Resources.ReportTemplates.Protocol1501.html";
}
