/*
 * Station identity plus the flag for the system time check.
 */
namespace ExamManagement.Application.Contracts.Models;

public class Settings
{
    public Station Station { get; set; } = null!;

    public bool SysDateTimeChecked { get; set; }
}
