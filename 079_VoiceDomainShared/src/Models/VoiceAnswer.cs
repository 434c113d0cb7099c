/*
 * One answer file of an auditorium: computer, KIM, file name, length, start time, optional
 * duration, and a flag marking the file as missing.
 */
namespace Voice.Domain.Shared.Models;

public class VoiceAnswer
{
    public int Order { get; set; }
    public string ComputerNumber { get; set; }
    public string KimNumber { get; set; }
    public string FileName { get; set; }
    public long Length { get; set; }
    public DateTime StartTime { get; set; }
    public TimeSpan? Duration { get; set; }
    public bool IsMissing { get; set; }
}
