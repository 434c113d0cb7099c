/*
 * Plain data holder pairing a file name with an MD5 hash string.
 */
namespace FullPackage.Domain.Shared.Models;

public class FullPackageFile
{
    public string FileName { get; set; }
    public string Md5Hash { get; set; }
}
