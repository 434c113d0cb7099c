/*
 * One result row of IPackageService.CheckAsync, which returns a list of these; it names the
 * checked export file, its region, station, auditorium, computer and subject, and Success with
 * Reason.
 */
namespace Kege.Application.Contracts.Models.Export;

/// <inheritdoc />
public class KegeCheckAnswersResult
{
    public string FileName { get; set; }
    public string FullFileName { get; set; }
    public int RegionCode { get; set; }
    public int StationCode { get; set; }
    public int AuditoriumCode { get; set; }
    public int ComputerNumber { get; set; }
    /// <summary>
    /// Unlike KegeExportItem.ExamDate, the date here is a plain string.
    /// </summary>
    public string ExamDate { get; set; }
    public int SubjectCode { get; set; }
    public string SubjectName { get; set; }
    public bool Success { get; set; }
    public string Reason { get; set; }
}
