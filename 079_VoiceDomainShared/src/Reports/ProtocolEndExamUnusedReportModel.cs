using Reports.Domain.Contracts.Models;

namespace Voice.Domain.Shared.Reports;

using global::Shared.Application.Contracts.Enums;

/// <summary>
/// Модель отчета протокола "Акт об окончании экзамена"
/// </summary>
public class ProtocolEndExamUnusedReportModel : ReportModel
{
    public EndExamReason EndExamReason { get; set; }
}
