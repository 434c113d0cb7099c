/*
 * Module totals: whether it is used, and counts of full works, Dbo2 items, forms and exported
 * auditoriums.
 */
namespace Scan.Application.Contracts.Models;

public class Summary
{
    public bool IsUsed { get; set; }
    public int FullWorkCount { get; set; }
    public int Dbo2Count { get; set; }
    public int FormCount { get; set; }
    public int ExportedAuditoriumCount { get; set; }
}
