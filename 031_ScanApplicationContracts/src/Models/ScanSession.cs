/*
 * One scanning run: the auditorium code, the scanner name, a start time, an end time that stays
 * null until it is set, and the images collected.
 */
namespace Scan.Application.Contracts.Models;

public class ScanSession
{
    public ScanSession()
    {
        // Images starts empty so entries can be appended without a null check.
        Images = [];
    }
    public int AuditoriumCode { get; set; }
    public string ScannerName { get; set; }
    public DateTime StartDateTime { get; set; }
    public DateTime? EndDateTime { get; set; }
    public List<ImageInfo> Images { get; set; }
}
