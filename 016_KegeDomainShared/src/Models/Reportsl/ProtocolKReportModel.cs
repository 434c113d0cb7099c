/*
 * Report data on key loading and answer saving, with times as preformatted strings; FileSize and
 * AnswersAmount are nullable, like KegeKim.SaveFileSize.
 */
using Reports.Domain.Contracts.Models;

namespace Kege.Domain.Shared.Models.Reportsl;

public class ProtocolKReportModel : ReportModel
{
    public string LoadKeyTime { get; set; }
    public string SaveAnswersTime { get; set; }
    public string FileName { get; set; }
    public int? FileSize { get; set; }
    public int? AnswersAmount { get; set; }
    public string CheckSum { get; set; }
    public string AgreementDate { get; set; }
}
