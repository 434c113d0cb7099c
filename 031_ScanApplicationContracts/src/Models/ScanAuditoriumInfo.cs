namespace Scan.Application.Contracts.Models;

/// <summary>
/// A light view of an auditorium holding its id, optional code and optional export time, returned
/// by GetScanAuditoriumsAsync.
/// </summary>
public class ScanAuditoriumInfo
{
    public int Id { get; set; }
    public int? Code { get; set; }
    public DateTime? ExportTime { get; set; }
}
