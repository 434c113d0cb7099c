// Replaces part of the outside Kim library: the file and folder names of saved acts and protocols.
namespace Kim.ProtocolEntities.Extensions;

public static class ReportExtensions
{
    /// <summary>
    /// PREFIX_KIND_RR_SSSS_yyyyMMdd_SS[_AAAA]_PPP.dat, e.g. ABC_ACTKEGEREPORT_05_0123_20240601_02_0007_004.dat;
    /// reserve reports have no auditorium part.
    /// </summary>
    public static string GetReportName(this ReportBase report, string prefix) =>
        $"{GetReportFolder(report, prefix)}_{report.SubjectCode:00}"
        + (report.IsReserve ? "" : $"_{report.AuditoryCode:0000}")
        + $"_{report.PositionNumber:000}.dat";

    /// <summary>PREFIX_KIND_RR_SSSS_yyyyMMdd.</summary>
    public static string GetReportFolder(this ReportBase report, string prefix) =>
        $"{prefix?.ToUpper()}_{report.GetType().Name.ToUpper()}_{report.RegionCode:00}_{report.StationCode:0000}_{report.ExamDate:yyyyMMdd}";
}
