// Replaces part of the outside Kim library: the DBO2 access key file (read with IBSerializer).
using Kim.Common.Infrastructure.Enums.Common;

namespace Kim.Common.Infrastructure.Dbo2;

public class Dbo2KeyDto
{
    public int RegionCode { get; set; }
    public int StationCode { get; set; }
    public string ComputerUniqueHash { get; set; }
    public bool IsStandartWaveType { get; set; }
    public List<Dbo2NumbersDto> Dbo2NumbersDto { get; set; } = new();
}

public class Dbo2NumbersDto
{
    public BlankKind BlankKind { get; set; }
    public string Number { get; set; }
}
