/*
 * The region, station, computer number and unique hash of one station computer.
 */
namespace PrintDbo.Domain.Shared.Models;

public class StationInfo
{
    public int RegionCode { get; set; }
    public int StationCode { get; set; }
    public int ComputerNumber { get; set; }
    public string ComputerUniqueHash { get; set; }
}
