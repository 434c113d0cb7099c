// Replaces part of the outside Kim library: the contents of a full (internet) package.
namespace Kim.Entities.Packages;

/// <summary>The kind of material packages inside a full package.</summary>
public enum PackageType
{
    Package = 0,
    Listening = 1,
    Ip = 2,
    Internet = 3
}

/// <summary>One encrypted KIM file of a package (the bytes that ICryptoKimCreator reads).</summary>
public class PackageKim
{
    public string FileName { get; set; }
    public byte[] Kim { get; set; }
}

public class FullPackageMetadata
{
    public DateTime ExamDate { get; set; }
    public int SubjectCode { get; set; }
    public int RegionCode { get; set; }
    public int PackageCount { get; set; }
    /// <summary>MD5 of the packages' KIM files, in the order of their entry names.</summary>
    public string Md5Hash { get; set; }
    public DateTime CreateDate { get; set; }
    public string[] KimNumbers { get; set; }
    public bool IsReservePackage { get; set; }
}
