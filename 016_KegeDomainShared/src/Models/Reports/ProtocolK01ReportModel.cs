/*
 * A report model that adds only the reason the exam ended.
 */
using Kim.Common.Infrastructure.Enums;
using Reports.Domain.Contracts.Models;

namespace Kege.Domain.Shared.Models.Reports;

public class ProtocolK01ReportModel : ReportModel
{
    public EndExamReason EndExamReason { get; set; }
}
