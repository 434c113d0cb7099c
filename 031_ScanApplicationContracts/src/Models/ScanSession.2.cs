/*
 * One scanning session of an auditorium, holding the scanner name, a start time, an optional end
 * time and the images processed.
 */
namespace Scan.Application.Contracts.Models;

public class ScanSession
{
    /// <summary>
    /// Images starts empty, so a session with no pages holds an empty list rather than null.
    /// </summary>
    public ScanSession()
    {
        Images = new List<ImageInfo>();
    }

    public int AuditoriumCode { get; set; }
    public string ScannerName { get; set; }
    public DateTime StartDateTime { get; set; }
    public DateTime? EndDateTime { get; set; }
    public List<ImageInfo> Images { get; set; }
}
