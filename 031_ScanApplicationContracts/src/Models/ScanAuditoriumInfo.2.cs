/*
 * Mutable record holding one scanned auditorium's id, optional code and optional export time.
 */
namespace Scan.Application.Contracts.Models;

public class ScanAuditoriumInfo
{
    public int Id { get; set; }
    public int? Code { get; set; }
    public DateTime? ExportTime { get; set; }
}
