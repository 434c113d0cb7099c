/*
 * Builds certificate packages in memory and checks how the certificate package service stores
 * them. Each package is a zip holding a package.json with the region and package time, plus one
 * self-signed ECDSA certificate. The service keeps only the last package of the station's region.
 * It refuses a package from another region, one with an expired certificate, or any package when
 * no station is saved. Each test runs on its own ExamStation, so stored packages never carry over
 * between tests.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Domain.Shared.Exceptions;

namespace Tests.ExamManagement;

public class CertificatePackageTests
{
    /// <summary>A package as the RCOI gives it: its details and the specialists' certificates.</summary>
    public static byte[] Package(int region, DateTime notAfter, string subject = "CN=specialist")
    {
        using var key = ECDsa.Create();
        // The certificate is valid from two years before notAfter until notAfter, so a notAfter in
        // the past, such as DateTime.Now.AddDays(-1), gives a certificate that has already
        // expired.
        var cert = new CertificateRequest(subject, key, HashAlgorithmName.SHA256).CreateSelfSigned(notAfter.AddYears(-2), notAfter);
        using var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create))
        {
            // The inner using closes the metadata entry before the certificate entry is created,
            // because a ZipArchive in Create mode allows only one entry to be open for writing at
            // a time.
            using (var meta = zip.CreateEntry("package.json").Open())
                JsonSerializer.Serialize(meta, new { RegionCode = region, PackageDateTime = new DateTime(2027, 5, 1, 10, 0, 0) });
            using var entry = zip.CreateEntry("specialist.cer").Open();
            entry.Write(cert.RawData);
        }
        // ToArray is called after the archive is disposed, because disposing it writes the zip's
        // central directory; reading the stream earlier would give an incomplete zip.
        return ms.ToArray();
    }

    [Fact]
    public async Task SaveAsync_KeepsTheLastPackageOfTheStationsRegion()
    {
        using var station = new ExamStation();
        await station.SaveStationAsync();
        var service = station.Get<ICertificatePackageService>();

        await service.SaveAsync(Package(ExamStation.Region, DateTime.Now.AddYears(1)), "first.zip");
        // This file name includes a folder part, yet the stored name is expected to be just
        // "second.zip", so the service keeps only the bare file name.
        var saved = await service.SaveAsync(Package(ExamStation.Region, DateTime.Now.AddYears(1), "CN=second"), "/in/second.zip");

        Assert.Equal(ExamStation.Region, saved.RegionCode);
        Assert.Equal(new DateTime(2027, 5, 1, 10, 0, 0), saved.PackageDateTime);
        var stored = await service.GetAsync();
        Assert.Equal("second.zip", stored.FileName);
        Assert.Equal("CN=second", Assert.Single(stored.Certificates).Subject);
        // Reads the same certificates through the domain-level interface of the same name, so both
        // interfaces must see that the second package replaced the first.
        var certs = await station.Get<global::ExamManagement.Domain.Shared.Services.ICertificatePackageService>().GetCertificatesAsync();
        Assert.Equal("CN=second", Assert.Single(certs).Subject);
    }

    [Fact]
    public async Task SaveAsync_RefusesAnotherRegionAnExpiredCertificateAndAMissingStation()
    {
        using var station = new ExamStation();
        var service = station.Get<ICertificatePackageService>();
        // No station has been saved yet, so even a package of the right region is refused.
        await Assert.ThrowsAsync<InvalidOperationException>(() => service.SaveAsync(Package(ExamStation.Region, DateTime.Now.AddYears(1)), "a.zip"));

        await station.SaveStationAsync();
        // Region 50 differs from the station's region 77.
        await Assert.ThrowsAsync<WrongRegionException>(() => service.SaveAsync(Package(50, DateTime.Now.AddYears(1)), "a.zip"));
        await Assert.ThrowsAsync<CertificatePackageExpiredException>(() => service.SaveAsync(Package(ExamStation.Region, DateTime.Now.AddDays(-1)), "a.zip"));
        // None of the refused packages was stored.
        Assert.Null(await service.GetAsync());
    }
}
