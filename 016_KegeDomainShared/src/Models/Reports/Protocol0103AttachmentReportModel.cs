/*
 * Report data carrying the working directory and a list of software entries, alongside the two
 * interfaces it implements.
 */
using Kege.Application.Contracts.Models.Software;
using Reports.Domain.Contracts.Models;

namespace Kege.Domain.Shared.Models.Reports;

public class Protocol0103AttachmentReportModel : ReportModel, IWorkingDirectoryReportModel, ISoftwareReportModel
{
    public string WorkingDirectory { get; set; }
    public List<SoftwareForReport> Software { get; set; }
}
