/*
 * Certificate package metadata handled by ICertificatePackageService: region, package time, Md5
 * text, file name and an optional certificate list.
 */
namespace ExamManagement.Application.Contracts.Models;

public class CertPackage
{
    public int RegionCode { get; set; }

    public DateTime PackageDateTime { get; set; }

    public string Md5 { get; set; } = null!;

    public List<Certificate>? Certificates { get; set; }

    public string FileName { get; set; } = null!;
}
