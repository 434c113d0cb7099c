/*
 * One audio file entry listed in CheckAnswersResult and ExportPackageParams, with missing and
 * failed flags and a Duration that stays null until set.
 */
namespace Voice.Application.Contracts.Models.Export;

public class AudioFileInfo
{
    public string FileName { get; set; }
    public int Order { get; set; }
    public string KimNumber { get; set; }
    public string ComputerNumber { get; set; }
    public long Length { get; set; }
    public bool IsMissing { get; set; }
    public bool IsFailed { get; set; }
    public DateTime StartTime { get; set; }
    public TimeSpan? Duration { get; set; }
}
