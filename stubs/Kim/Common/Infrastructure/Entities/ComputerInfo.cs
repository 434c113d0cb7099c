// Replaces part of the outside Kim library: the computer description written into acts and protocols.
namespace Kim.Common.Infrastructure.Entities;

public class ComputerInfo
{
    public string ComputerName { get; set; }
    public string UserName { get; set; }
    public string Processor { get; set; }
    public int Cores { get; set; }
    public int CoresOS { get; set; }
    public string Os { get; set; }
    public double Memory { get; set; }
    public double PhysicalMemoryFree { get; set; }
    public string Architecture { get; set; }
    public string Resolution { get; set; }
    public int ScreenWidth { get; set; }
    public int ScreenHeight { get; set; }
    public long MaxClockSpeed { get; set; }
    public long CurrentClockSpeed { get; set; }
}
