/*
 * Reads an uploaded zip into a CertificatePackage. It records the file name and MD5 of the raw
 * bytes, and takes the region and package time from the metadata entry. The raw DER bytes of every
 * other non-empty entry are added as certificates. The first certificate past its NotAfter aborts
 * the whole parse.
 */
using System.IO.Compression;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using ExamManagement.Domain.Shared.Exceptions;
using ExamManagement.Domain.Shared.Models;
using ExamManagement.Domain.Shared.Services;
using Kim.Extension;

namespace ExamManagement.Domain.Services;

/// <summary>
/// A certificate package is a zip archive: "package.json" gives RegionCode and PackageDateTime,
/// every other entry is the X.509 certificate of an RCOI specialist.
/// </summary>
internal class CertificatePackageParser : ICertificatePackageParser
{
    public const string MetadataEntry = "package.json";

    public async Task<CertificatePackage> ParseAsync(byte[] file, string fileName)
    {
        // Path.GetFileName drops any directory part, so "/in/pkg.zip" is stored as "pkg.zip".
        var result = new CertificatePackage { FileName = Path.GetFileName(fileName), Md5 = file.GetMd5Hash() };
        using var zip = new ZipArchive(new MemoryStream(file), ZipArchiveMode.Read);
        // Zero-length entries, such as directory entries, are skipped.
        foreach (var entry in zip.Entries.Where(e => e.Length > 0))
        {
            await using var stream = entry.Open();
            using var data = new MemoryStream();
            await stream.CopyToAsync(data);
            // The match is exact on the full path and case, so a package.json inside a folder
            // would be loaded as a certificate.
            if (entry.FullName == MetadataEntry)
            {
                var meta = JsonSerializer.Deserialize<Metadata>(data.ToArray());
                result.RegionCode = meta.RegionCode;
                result.PackageDateTime = meta.PackageDateTime;
                continue;
            }

            using var cert = X509CertificateLoader.LoadCertificate(data.ToArray());
            // NotAfter is in local time, so it is compared with local now.
            if (cert.NotAfter < DateTime.Now)
            {
                throw new CertificatePackageExpiredException(result.FileName);
            }
            result.Add(cert.RawData);
        }

        return result;
    }

    private record Metadata(int RegionCode, DateTime PackageDateTime);
}
