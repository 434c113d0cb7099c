// Replaces part of the outside Kim library: writing full packages and reading their KIM packages.
using System.Text.Json;
using ICSharpCode.SharpZipLib.Zip;
using Kim.Creator.FullPackages;
using Kim.Entities.Packages;

namespace Kim.Creator.Package;

public interface IPackageCreator
{
    void CreateFullPackage(string filePath, FullPackageMetadata metadata,
        IEnumerable<(PackageType Type, Guid Id, int Order, List<PackageKim> Kims)> packages);
}

public class PackageCreator : IPackageCreator
{
    /// <summary>Writes the zip that FullPackageCreator and ReadKimPackageFromFullPackage read; sets Md5Hash.</summary>
    public void CreateFullPackage(string filePath, FullPackageMetadata metadata,
        IEnumerable<(PackageType Type, Guid Id, int Order, List<PackageKim> Kims)> packages)
    {
        using (var zip = ZipFile.Create(filePath))
        {
            zip.BeginUpdate();
            foreach (var p in packages)
            foreach (var kim in p.Kims)
                zip.Add(new BytesSource(kim.Kim), $"{p.Type}/{p.Id:N}_{p.Order}/{kim.FileName}");
            zip.CommitUpdate();
            metadata.Md5Hash = FullPackageCreator.ContentHash(zip);
            zip.BeginUpdate();
            zip.Add(new BytesSource(JsonSerializer.SerializeToUtf8Bytes(metadata)), FullPackageCreator.MetadataEntry);
            zip.CommitUpdate();
        }
    }

    /// <summary>
    /// The packages of the given type as (package id, order, KIM files), ordered by order; a
    /// non-empty orders list keeps only those orders.
    /// </summary>
    public IEnumerable<(Guid, int, List<PackageKim>)> ReadKimPackageFromFullPackage(string filePath, PackageType packageType, List<int> orders)
    {
        using var zip = new ZipFile(filePath);
        return zip.Cast<ZipEntry>()
            .Where(e => e.IsFile && e.Name.StartsWith(packageType + "/"))
            .Select(e => (Parts: e.Name.Split('/'), Entry: e))
            .GroupBy(e => e.Parts[1])
            .Select(g =>
            {
                var idOrder = g.Key.Split('_');
                return (Guid.Parse(idOrder[0]), int.Parse(idOrder[1]), g.Select(e => new PackageKim
                {
                    FileName = e.Parts[2],
                    Kim = Read(zip, e.Entry)
                }).ToList());
            })
            .Where(p => orders == null || orders.Count == 0 || orders.Contains(p.Item2))
            .OrderBy(p => p.Item2)
            .ToList();
    }

    private static byte[] Read(ZipFile zip, ZipEntry entry)
    {
        using var ms = new MemoryStream();
        zip.GetInputStream(entry).CopyTo(ms);
        return ms.ToArray();
    }

    private class BytesSource(byte[] data) : IStaticDataSource
    {
        public Stream GetSource() => new MemoryStream(data);
    }
}
