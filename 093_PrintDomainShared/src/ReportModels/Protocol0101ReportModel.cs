using Reports.Domain.Contracts.Models;

namespace Print.Domain.Shared.ReportModels;

/// <summary>
/// Protocol 0101 (technical readiness of the print station): the exam and station, the internet
/// package, the test print and the test scan.
/// </summary>
public class Protocol0101ReportModel : ReportModel,
    IInternetPackageReportModel,
    IPrintKimInfoReportModel,
    ITestScanningInfoReportModel
{
    public string FullPackageFileName { get; set; }
    public string FullPackageLoadDate { get; set; }
    public string Printer { get; set; }
    public string KimPageCount { get; set; }
    public string TotalPageCount { get; set; }
    public string Scanner { get; set; }
    public bool IsScanInAuditorium { get; set; }
}
