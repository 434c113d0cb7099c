/*
 * Report-model builder for protocol 0102 that extends IReportModelBuilder; chainable calls add
 * exam info and a scanner name.
 */
using Scan.Domain.Shared.Models.Reports;
using Reports.Domain.Contracts.Services;

namespace Scan.Domain.Shared.Contracts.ReportBuilders;
public interface IProtocol0102ReportModelBuilder : IReportModelBuilder
{
    IProtocol0102ReportModelBuilder AddExamInfo(ExamInfo examInfo);

    IProtocol0102ReportModelBuilder AddScanner(string scannerName);
}
