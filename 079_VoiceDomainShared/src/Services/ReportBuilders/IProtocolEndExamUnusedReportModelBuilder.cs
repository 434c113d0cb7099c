using Reports.Domain.Contracts.Services;
using Shared.Application.Contracts.Enums;
using Voice.Domain.Shared.Models.Export;

namespace Voice.Domain.Shared.Services.ReportBuilders;

public interface IProtocolEndExamUnusedReportModelBuilder : IReportModelBuilder
{
    /// <summary>
    /// Добавить информацию об экзамене
    /// </summary>
    /// <param name="examInfo"></param>
    /// <returns></returns>
    IProtocolEndExamUnusedReportModelBuilder AddExamInfo(ExamInfo examInfo);

    /// <summary>
    /// Добавить информацию о причине окончания экзамена
    /// </summary>
    /// <param name="endExamReason">Причина окончания экзамена</param>
    /// <returns></returns>
    IProtocolEndExamUnusedReportModelBuilder AddEndExamReason(EndExamReason endExamReason);
}
