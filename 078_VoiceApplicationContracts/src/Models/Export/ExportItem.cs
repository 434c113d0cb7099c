/*
 * One old package or cover document entry, listed by
 * IPackageService.GetOldPackagesOrCoverDocsAsync and passed to DeleteOldFiles; IsDirectory marks
 * directory entries.
 */
namespace Voice.Application.Contracts.Models.Export;

public class ExportItem
{
    public int RegionCode { get; set; }
    public int StationCode { get; set; }
    public DateTime ExamDate { get; set; }
    public int SubjectCode { get; set; }
    public string FileName { get; set; }
    public string FullFileName { get; set; }
    public bool IsDirectory { get; set; }
}
