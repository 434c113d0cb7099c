/*
 * Report-model builder for protocol 1501 that extends IReportModelBuilder; chainable calls add
 * exam info and the reason an exam ended.
 */
using Scan.Domain.Shared.Models.Reports;
using Reports.Domain.Contracts.Services;
using Shared.Application.Contracts.Enums;

namespace Scan.Domain.Shared.Contracts.ReportBuilders;
public interface IProtocol1501ReportModelBuilder : IReportModelBuilder
{
    IProtocol1501ReportModelBuilder AddExamInfo(ExamInfo examInfo);
    IProtocol1501ReportModelBuilder AddEndExamReason(EndExamReason reason);
}
