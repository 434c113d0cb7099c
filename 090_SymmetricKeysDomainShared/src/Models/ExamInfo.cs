namespace SymmetricKeys.Domain.Shared.Models;

/// <summary>
/// What a key is checked against: the station, the exam and the checks that apply.
/// </summary>
public class ExamInfo
{
    public int RegionCode { get; set; }
    public int StationCode { get; set; }
    public int SubjectCode { get; set; }
    public DateTime ExamDate { get; set; }
    public int AuditoriumCode { get; set; }
    public string ComputerUniqueHash { get; set; }
    public bool IsReserve { get; set; }
    public bool NeedToCheckAuditoriumCode { get; set; }
    public bool NeedToCheckUniqueComputerHash { get; set; }
    public bool NeedToCheckSubjectCode { get; set; }
}
