/*
 * Station identity given by region, MsuCode, station code and computer number, with a local Id.
 */
namespace ExamManagement.Application.Contracts.Models;

public class Station
{
    public int Id { get; set; }

    public int RegionCode { get; set; }

    public int MsuCode { get; set; }

    public int StationCode { get; set; }

    public int ComputerNumber { get; set; }
}
