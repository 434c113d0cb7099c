// Replaces part of the outside Kim library: reading the metadata of a full (internet) package.
using System.Security.Cryptography;
using System.Text.Json;
using ICSharpCode.SharpZipLib.Zip;
using Kim.Entities.Packages;

namespace Kim.Creator.FullPackages;

public class FullPackageMetadataValidator
{
    public bool IgnoreHash { get; set; }
}

public interface IFullPackageCreator
{
    FullPackageMetadata ReadFullPackageMetadata(Stream stream, FullPackageMetadataValidator validator);
}

/// <summary>
/// A full package is the replacement's own format, a zip (written by PackageCreator) with
/// "metadata.json" and the KIM files under "&lt;PackageType&gt;/&lt;package id&gt;_&lt;order&gt;/&lt;file name&gt;".
/// </summary>
public class FullPackageCreator : IFullPackageCreator
{
    public const string MetadataEntry = "metadata.json";

    /// <summary>Unless IgnoreHash, the metadata's Md5Hash must match the KIM files.</summary>
    public FullPackageMetadata ReadFullPackageMetadata(Stream stream, FullPackageMetadataValidator validator)
    {
        using var zip = new ZipFile(stream, true);
        var entry = zip.GetEntry(MetadataEntry) ?? throw new InvalidDataException("В пакете нет метаданных.");
        var metadata = JsonSerializer.Deserialize<FullPackageMetadata>(zip.GetInputStream(entry));
        if (validator?.IgnoreHash != true && !string.Equals(metadata.Md5Hash, ContentHash(zip), StringComparison.OrdinalIgnoreCase))
            throw new InvalidDataException("Контрольная сумма пакета не совпадает.");
        return metadata;
    }

    internal static string ContentHash(ZipFile zip)
    {
        using var md5 = IncrementalHash.CreateHash(HashAlgorithmName.MD5);
        foreach (var entry in zip.Cast<ZipEntry>().Where(e => e.IsFile && e.Name != MetadataEntry).OrderBy(e => e.Name, StringComparer.Ordinal))
        {
            using var ms = new MemoryStream();
            zip.GetInputStream(entry).CopyTo(ms);
            md5.AppendData(ms.ToArray());
        }
        return Convert.ToHexStringLower(md5.GetHashAndReset());
    }
}
