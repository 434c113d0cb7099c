/*
 * Describes a loaded key: its file, wave type, and two pairs of allocated and available counts,
 * one pair prefixed China.
 */
namespace PrintDbo.Application.Contracts.Models;

public class Dbo2Key
{
    public int Id { get; set; }

    public string FileName { get; set; }

    public bool IsStandardWaveType { get; set; }

    public int AllocatedCount { get; set; }

    public int AvailableCount { get; set; }

    public int ChinaAllocatedCount { get; set; }

    public int ChinaAvailableCount { get; set; }
}
