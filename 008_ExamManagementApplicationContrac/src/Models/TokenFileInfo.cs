/*
 * Token file metadata without the Data bytes that TokenFile carries.
 */
namespace ExamManagement.Application.Contracts.Models;

public class TokenFileInfo
{
    public string FileName { get; set; } = null!;

    public int RegionCode { get; set; }

    public int StationCode { get; set; }
}
