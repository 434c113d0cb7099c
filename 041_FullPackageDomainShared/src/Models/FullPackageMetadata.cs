/*
 * Plain settable data describing a package; both codes default to zero, the reserve flag to false,
 * and KimNumbers starts null.
 */
namespace FullPackage.Domain.Shared.Models;

public class FullPackageMetadata
{
    public DateTime ExamDate { get; set; }
    public int SubjectCode { get; set; } = 0;
    public int RegionCode { get; set; } = 0;
    public int PackageCount { get; set; }
    public string Md5Hash { get; set; }
    public DateTime CreateDate { get; set; }
    public string[] KimNumbers { get; set; }
    public bool IsReservePackage { get; set; } = false;
}
