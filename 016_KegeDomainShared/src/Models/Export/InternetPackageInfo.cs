/*
 * The name, hash and load date of an internet package, passed to AddInternetPackageInfo.
 */
namespace Kege.Domain.Shared.Models.Export;

public class InternetPackageInfo
{
    public string FileName { get; set; }
    public string PackageHash { get; set; }
    public DateTime LoadDate { get; set; }
}
