/*
 * Protocol 1501 report model that adds the exam end reason and a flag for showing absence reasons.
 */
using Reports.Domain.Contracts.Models;
using Shared.Application.Contracts.Enums;

namespace Scan.Domain.Oge.Reports;

internal class Protocol1501ReportModel : ReportModel
{
    public bool ShowAbsenceReason { get; set; }
    public EndExamReason EndExamReason { get; set; }
}
