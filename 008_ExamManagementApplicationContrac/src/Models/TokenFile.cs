/*
 * Token file bytes together with the file name and the region and station codes.
 */
namespace ExamManagement.Application.Contracts.Models;

public class TokenFile
{
    public int RegionCode { get; set; }

    public int StationCode { get; set; }

    public string FileName { get; set; } = null!;

    public byte[] Data { get; set; } = null!;
}
