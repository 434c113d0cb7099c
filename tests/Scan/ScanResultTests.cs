/*
 * Scans blanks into a ScanStation's rooms and checks what follows from them: the statistics a
 * room's blanks produce and their clearing, the export package once a certificate package is
 * saved, and the test scan's completion, saved files and reset. ScanAsync is the shared step: it
 * opens a session on the given room, processes one generated blank per EAN-13 and closes the
 * session. CertificatePackage builds a zip around the token's own certificate, which the
 * certificate service then saves.
 */
using System.IO.Compression;
using System.Text.Json;
using Crypto.Application.Contracts.Services;
using ExamManagement.Application.Contracts.Services;
using Scan.Application.Contracts.Services;
using Scan.Application.Contracts.Services.Preparation;
using Tests.ExamManagement;
using DomainScanStats = Scan.Domain.Shared.Enums.ScanStats;
using IScanStatsService = Scan.Domain.Shared.Contracts.IScanStatsService;

namespace Tests.Scan;

/// <summary>What the scans give: the room's statistics, its export package and the test scan.</summary>
[Collection("scan")]
public class ScanResultTests
{
    private static async Task ScanAsync(ScanStation station, int roomId, params string[] eans)
    {
        var id = await station.SessionAsync(roomId);
        foreach (var ean in eans)
            await station.Get<IScanProcessService>().ProcessImageAsync(ean + ".png", ScanStation.Blank(ean), station.ModuleId, id);
        await station.Get<IScanProcessService>().CloseScanSessionAsync(id);
    }

    [Fact]
    public async Task Statistics_CountTheRoomsBlanks()
    {
        using var station = new ScanStation();
        await ScanAsync(station, station.RoomId, "2000000000015", "2300000000016", "2000000000022");
        var statistics = station.Get<IStatisticService>();

        await statistics.CalcAsync(station.RoomId);

        var items = (await station.Get<IScanStatsService>().GetStatItemsAsync(station.RoomId)).ToDictionary(i => i.StatType, i => i.ActualCount);
        Assert.Equal(3, items[DomainScanStats.All]);
        // The two blanks starting with 20 are expected as Registration and the one starting with
        // 23 as Answer2Sh1, and all three count as Blanks.
        Assert.Equal((2, 1, 3), (items[DomainScanStats.Registration], items[DomainScanStats.Answer2Sh1], items[DomainScanStats.Blanks]));
        var list = await statistics.GetStatisticAsync(station.RoomId);
        Assert.Equal((ScanStation.Room, 3), (list.AuditoriumCode, list.TotalScanCount));
        Assert.NotEmpty(list.Blanks);

        await statistics.ClearStatsAsync(station.RoomId);
        Assert.Empty(await station.Get<IScanStatsService>().GetStatItemsAsync(station.RoomId));
    }

    [Fact]
    public async Task Export_WritesTheRoomsPackageForTheCertificatePackage()
    {
        using var station = new ScanStation();
        await ScanAsync(station, station.RoomId, "2000000000015", "2300000000016");
        await station.Get<IStatisticService>().CalcAsync(station.RoomId);
        var export = station.Get<IScanExportService>();
        var drive = Path.Combine(station.Exam.Dir, "drive");

        // Export is refused while no certificate package has been saved.
        var noCertificates = await Assert.ThrowsAsync<InvalidOperationException>(() => export.Export(station.ModuleId, [station.RoomId], drive));
        Assert.StartsWith("Выполните загрузку пакета с сертификатами", noCertificates.Message);
        station.Exam.LoadToken();
        await station.Get<ICertificatePackageService>().SaveAsync(CertificatePackage(station), "c.zip");
        await export.Export(station.ModuleId, [station.RoomId], drive);
        // Exporting twice must still leave a single .bnk, as Assert.Single below requires.
        await export.Export(station.ModuleId, [station.RoomId], drive);

        var package = Assert.Single(Directory.GetFiles(drive, "*.bnk", SearchOption.AllDirectories));
        // The package path carries the region and station codes joined by an underscore.
        Assert.Contains($"{ExamStation.Region}_{ExamStation.Station}", package);
        Assert.NotNull((await station.Get<IScanAuditoriumService>().GetAsync(station.RoomId)).ExportTime);
    }

    [Fact]
    public async Task TestScan_IsCompletedSavedAndReset()
    {
        using var station = new ScanStation();
        var rooms = station.Get<IScanAuditoriumService>();
        var tests = station.Get<ITestScanService>();
        var testRoom = await rooms.CreateTestAuditoriumAsync(station.ModuleId);
        // Creating the test room again returns the same id.
        Assert.Equal(testRoom, await rooms.CreateTestAuditoriumAsync(station.ModuleId));
        await ScanAsync(station, testRoom, "2000000000015");
        var drive = Path.Combine(station.Exam.Dir, "test");
        Directory.CreateDirectory(drive);

        await station.Get<IChecklistService>().CreateCheckListAsync(station.ModuleId);
        // Returns the test scan info whose Completed flag and scanner name are checked below;
        // pnm:0 is the scanner SessionAsync registers.
        var info = await tests.SetTestScanState(testRoom, true);
        await tests.SaveScansAsync(station.ModuleId, testRoom, drive);

        Assert.True(info.Completed);
        Assert.Equal("pnm:0", info.ScannerName);
        Assert.True((await tests.GetTestScanningInfoAsync(station.ModuleId)).Completed);
        Assert.True(await station.Get<ITestScanChecker>().CompletedAsync(station.ModuleId));
        // The saved scans must be one .bnk and one .zip, so the sorted extensions are compared.
        Assert.Equal([".bnk", ".zip"], Directory.GetFiles(drive).Select(Path.GetExtension).Order());
        using (var zip = ZipFile.OpenRead(Directory.GetFiles(drive, "*.zip").Single()))
            Assert.EndsWith("_001.tiff", Assert.Single(zip.Entries).Name);
        await tests.ResetTestScan(station.ModuleId);
        Assert.False((await tests.GetTestScanningInfoAsync(station.ModuleId)).Completed);
        Assert.False(await station.Get<ITestScanChecker>().CompletedAsync(station.ModuleId));
    }

    /// <summary>A certificate package of the station's region holding the loaded token's certificate.</summary>
    private static byte[] CertificatePackage(ScanStation station)
    {
        var cert = station.Get<ICryptoService>().GetCertificate();
        using var ms = new MemoryStream();
        // The archive is disposed before ms.ToArray, since a ZipArchive writes its central
        // directory only when disposed.
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create))
        {
            using (var meta = zip.CreateEntry("package.json").Open())
                JsonSerializer.Serialize(meta, new { RegionCode = ExamStation.Region, PackageDateTime = DateTime.Now });
            using var entry = zip.CreateEntry("specialist.cer").Open();
            // The certificate's raw bytes become the specialist.cer entry.
            entry.Write(cert.RawData);
        }
        return ms.ToArray();
    }
}
