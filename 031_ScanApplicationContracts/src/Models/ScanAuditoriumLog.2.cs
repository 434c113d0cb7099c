/*
 * Change log entry: a snapshot of the auditorium counters with the change date, the editor name
 * and the action type.
 */
namespace Scan.Application.Contracts.Models;

public class ScanAuditoriumLog: ScanAuditoriumBase
{
    public DateTime ChangeDate { get; set; }
    public string Editor { get; set; }
    public string ActionType { get; set; }
}
