/*
 * Report-model builder for protocol 15: chainable calls add exam and scan-session info and
 * auditorium rows, and AddPageInfo takes the current and total page numbers.
 */
using Scan.Domain.Shared.Models.Reports;
using Reports.Domain.Contracts.Services;

namespace Scan.Domain.Shared.Contracts.ReportBuilders;

public interface IProtocol15ReportModelBuilder : IReportModelBuilder
{
    IProtocol15ReportModelBuilder AddExamInfo(ExamInfo examInfo);
    IProtocol15ReportModelBuilder AddScanSessionInfo(ScanSessionInfo scanSessionInfo);
    IProtocol15ReportModelBuilder AddAuditoriums(IEnumerable<AuditoriumStatRow> auditoriums);
    IProtocol15ReportModelBuilder AddPageInfo(int current, int total);
}
