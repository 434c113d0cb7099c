/*
 * The MD5 and time of a certificate package, passed to ITechReadyActBuilder.AddCertPackageInfo.
 */
namespace Kege.Domain.Shared.Models.Export;

public class CertPackageInfo
{
    public string Md5 { get; set; }
    public DateTime PackageDateTime { get; set; }
}
