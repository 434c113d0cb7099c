/*
 * End-of-exam act report model holding key upload and answer save times as preformatted strings,
 * the working set size, and a list of Works, with Page and TotalPages placing this model among the
 * pages.
 */
using Voice.Domain.Shared.Models.Report;

namespace Voice.Domain.Shared.Reports;

using global::Reports.Domain.Contracts.Models;

/// <summary>
/// Модель отчета протокола "Акт об окончании экзамена"
/// </summary>
public class ProtocolEndExamReportModel : ReportModel
{
    public string KeyUploadTime { get; set; }
    public string SaveAnswerTime { get; set; }
    public int WorkingSet { get; set; }
    public List<Work> Works { get; set; }
    public int Page { get; set; }
    public int TotalPages { get; set; }
}
