/*
 * Report row for one answer; its times come preformatted as strings, and Size is optional.
 */
namespace Voice.Domain.Shared.Models.Report;

public class Answer
{
    public int TaskNumber { get; set; }
    public string FileName { get; set; }
    public string StartTime { get; set; }
    public string Duration { get; set; }
    public double? Size { get; set; }
}
