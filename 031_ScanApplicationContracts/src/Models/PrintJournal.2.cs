/*
 * Describes one print journal file: the source computer's hash and value, the region, station,
 * auditorium and subject codes, the exam date, a reserve flag and the count of printed sets.
 */
namespace Scan.Application.Contracts.Models;

public class PrintJournal
{
    public string FileName { get; set; }
    public string ComputerUniqueHash { get; set; }
    public string ComputerUniqueValue { get; set; }
    public int RegionCode { get; set; }
    public int StationCode { get; set; }
    public int AuditoriumCode { get; set; }
    public int SubjectCode { get; set; }
    public DateTime ExamDate { get; set; }
    public bool IsReserve { get; set; }
    public int PrintedSetCount { get; set; }
}
