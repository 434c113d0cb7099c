using Reports.Domain.Contracts.Services;
using Voice.Domain.Shared.Models;
using Voice.Domain.Shared.Models.Export;
using Voice.Domain.Shared.Models.Report;

namespace Voice.Domain.Shared.Services.ReportBuilders;

public interface IProtocolEndExamReportModelBuilder : IReportModelBuilder
{
    /// <summary>
    /// Добавить информацию об экзамене
    /// </summary>
    /// <param name="examInfo"></param>
    /// <returns></returns>
    IProtocolEndExamReportModelBuilder AddExamInfo(ExamInfo examInfo);

    /// <summary>
    /// Добавить информацию о ключе
    /// </summary>
    /// <param name="keyUploadDatetime"></param>
    /// <returns></returns>
    IProtocolEndExamReportModelBuilder AddKeyInfo(DateTime keyUploadDatetime);

    /// <summary>
    /// Добавить информацию о дате экспорта записи
    /// </summary>
    /// <param name="now"></param>
    /// <returns></returns>
    IProtocolEndExamReportModelBuilder AddSaveAnswerTime(DateTime? now);

    /// <summary>
    /// Добавить информацию об участниках
    /// </summary>
    /// <param name="works"></param>
    /// <returns></returns>
    IProtocolEndExamReportModelBuilder AddWorks(List<Work> works);

    /// <summary>
    /// Добавить размер комплекта
    /// </summary>
    /// <param name="set"></param>
    /// <returns></returns>
    IProtocolEndExamReportModelBuilder AddWorkingSet(int set);

    /// <summary>
    /// Добавить информацию о страницах
    /// </summary>
    /// <param name="current"></param>
    /// <param name="total"></param>
    /// <returns></returns>
    IProtocolEndExamReportModelBuilder AddPageInfo(int current, int total);
}
