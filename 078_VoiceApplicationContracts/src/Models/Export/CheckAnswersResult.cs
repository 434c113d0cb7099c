/*
 * Result of checking one package's recorded answers, with the same location, exam and subject
 * fields as ExportPackageParams plus Success and Reason; IPackageService.CheckAsync returns a list
 * of these.
 */
namespace Voice.Application.Contracts.Models.Export;

public class CheckAnswersResult
{
    /// <summary>
    /// AudioFiles starts as an empty list, so callers can add entries without a null check.
    /// </summary>
    public CheckAnswersResult()
    {
        AudioFiles = new List<AudioFileInfo>();
    }

    public string WorkingDir { get; set; }
    public int RegionCode { get; set; }
    public int StationCode { get; set; }
    public int AuditoriumCode { get; set; }
    public int ComputerNumber { get; set; }
    public DateTime ExamDate { get; set; }
    public int SubjectCode { get; set; }
    public string SubjectName { get; set; }
    public bool Success { get; set; }
    public string Reason { get; set; }
    public int WorkCount { get; set; }
    public List<AudioFileInfo> AudioFiles { get; set; }
}
