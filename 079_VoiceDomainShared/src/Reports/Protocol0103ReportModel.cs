/*
 * Protocol 0103 report data added to the base ReportModel: full package file name and load date as
 * strings, audio input and output devices, the passport, and computer info.
 */
using Reports.Domain.Contracts.Models;
using Voice.Domain.Shared.Models;

namespace Voice.Domain.Shared.Reports;

/// <summary>
/// Модель отчета протокола 0103
/// </summary>
public class Protocol0103ReportModel : ReportModel
{
    public string FullPackageFileName { get; set; }
    public string FullPackageLoadDate { get; set; }
    public string AudioInputDevice { get; set; }
    public string AudioOutputDevice { get; set; }
    public Passport Passport { get; set; }
    public ComputerInfo ComputerInfo { get; set; }
}
