using System.IO.Compression;
using System.Text.Json;
using ExamManagement.Application.Contracts.Services;
using Voice.Application.Contracts.Enums;
using Voice.Application.Contracts.Models.Export;
using Voice.Application.Contracts.Services;
using static Tests.Voice.VoiceStation;

namespace Tests.Voice;

/// <summary>VoiceApi's export jobs: the answers saved to a drive with their header, the tech export, and the answer packages.</summary>
public class VoiceExportTests
{
    /// <summary>A participant who answered task 1 (and recorded the KIM number), exported to the drive.</summary>
    public static async Task<string> ExportAsync(VoiceStation voice, int id)
    {
        var kims = voice.Get<IVoiceKimService>();
        await kims.FindKimAsync(id, RegNumber);
        await kims.SetAudioInDeviceNameAsync(id, KimNumber, "Mic");
        await kims.SaveRecordAsync(id, KimNumber, Record(0, Webm(), RecordType.KimNumber));
        await kims.SaveRecordAsync(id, KimNumber, Record(1, Webm()));
        await kims.SetEndExamDateTimeAsync(id, KimNumber);
        await voice.Get<IVoiceExportService>().ExportAsync(id, voice.Drive);
        return Path.Combine(voice.Drive, "exam", $"77-{Subject}-{Tests.ExamManagement.ExamStation.ExamDate:yyyyMMdd}-1234-0101-001");
    }

    [Fact]
    public async Task Export_WritesTheAnswersWithTheirHeaderAndGuardsTheDrive()
    {
        using var voice = new VoiceStation();
        var export = voice.Get<IVoiceExportService>();
        var id = await voice.LoadedModuleAsync();
        Assert.False(await export.IsUsedAsync(id));
        Assert.Equal("NOT_FOUND", (await export.CheckExistingAnswers(id, voice.Drive)).ErrorMessage);

        var folder = await ExportAsync(voice, id);
        Assert.True(await export.IsUsedAsync(id));
        var item = Assert.Single(await export.GetListAsync(id));
        Assert.Equal((RegNumber, 1), (item.BrNumber, item.AnswerCount));
        Assert.NotNull(item.SaveDateTime);
        Assert.Equal([$"{KimNumber}_0.audio", $"{KimNumber}_1.audio", "header.xd"], Directory.GetFiles(folder).Select(Path.GetFileName).Order());
        Assert.Equal("EXISTS", (await export.CheckExistingAnswers(id, voice.Drive)).ErrorMessage);
        var same = await export.VerifyAnswersIntegrity(id, voice.Drive);
        Assert.Equal((true, false), (same.CanExport, same.HasWarnings));

        await voice.Get<IVoiceKimService>().SaveRecordAsync(id, KimNumber, Record(1, Webm(660)));
        var changed = await export.VerifyAnswersIntegrity(id, voice.Drive);
        Assert.False(changed.CanExport);
        Assert.StartsWith("Сохранение не будет выполнено", changed.ErrorMessage);
    }

    [Fact]
    public async Task TechExport_WritesTheTechKimRecordsAsPlainOgg()
    {
        using var voice = new VoiceStation();
        var id = await voice.Exam.ActivatedModuleAsync(Subject);
        var kims = voice.Get<IVoiceKimService>();
        await kims.AddOrGetTechKimAsync(id);
        await kims.SaveRecordAsync(id, "tech_kim", Record(1, Webm()));

        await voice.Get<IVoiceExportService>().TechExportAsync(id, voice.Drive);
        var file = Assert.Single(Directory.GetFiles(voice.Drive));
        Assert.Equal($"TechKimVoice_77_1234_{Subject}_{Tests.ExamManagement.ExamStation.ExamDate:yyyyMMdd}_001_1.ogg", Path.GetFileName(file));
        Assert.True(File.ReadAllBytes(file).AsSpan(0, 4).SequenceEqual("OggS"u8));
    }

    [Fact]
    public async Task Package_ChecksTheSavedAnswersAndPacksThemForTheCertificatePackage()
    {
        using var voice = new VoiceStation();
        var id = await voice.LoadedModuleAsync();
        var folder = await ExportAsync(voice, id);
        var packages = voice.Get<IPackageService>();
        var empty = await Assert.ThrowsAsync<InvalidOperationException>(() => packages.CheckAsync(id, voice.Exam.Dir));
        Assert.StartsWith("Ответы не найдены", empty.Message);

        var check = Assert.Single(await packages.CheckAsync(id, voice.Drive));
        Assert.True(check.Success);
        Assert.Equal((1, 101, 1), (check.WorkCount, check.AuditoriumCode, check.ComputerNumber));
        Assert.Equal([0, 1], check.AudioFiles.Select(f => f.Order));
        var pack = new List<ExportPackageParams> { new()
        {
            WorkingDir = check.WorkingDir, RegionCode = check.RegionCode, StationCode = check.StationCode, AuditoriumCode = check.AuditoriumCode,
            ComputerNumber = check.ComputerNumber, ExamDate = check.ExamDate, SubjectCode = check.SubjectCode, SubjectName = check.SubjectName,
            WorkCount = check.WorkCount, AudioFiles = check.AudioFiles,
        } };
        var noCertificates = await Assert.ThrowsAsync<InvalidOperationException>(() => packages.PackAsync(id, pack, voice.Drive));
        Assert.StartsWith("Выполните загрузку пакета с сертификатами", noCertificates.Message);

        await voice.Get<ICertificatePackageService>().SaveAsync(CertificatePackage(voice), "c.zip");
        var cover = await packages.PackAsync(id, pack, voice.Drive);
        Assert.StartsWith("%PDF", File.ReadAllText(cover.Name)[..4]);
        var old = await packages.GetOldPackagesOrCoverDocsAsync(id, voice.Drive);
        Assert.Equal([".pdf", ".vbnk"], old.Select(i => Path.GetExtension(i.FileName)).Order());
        packages.DeleteOldFiles(old);
        Assert.Empty(await packages.GetOldPackagesOrCoverDocsAsync(id, voice.Drive));

        File.WriteAllBytes(Path.Combine(folder, $"{KimNumber}_1.audio"), [1]);
        File.Delete(Path.Combine(folder, $"{KimNumber}_0.audio"));
        var damaged = Assert.Single(await packages.CheckAsync(id, voice.Drive));
        Assert.False(damaged.Success);
        Assert.Equal([(true, false), (false, true)], damaged.AudioFiles.Select(f => (f.IsMissing, f.IsFailed)));
    }

    /// <summary>A certificate package of the station's region holding the loaded token's (GOST) certificate.</summary>
    private static byte[] CertificatePackage(VoiceStation voice)
    {
        var cert = voice.Get<Crypto.Application.Contracts.Services.ICryptoService>().GetCertificate();
        using var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create))
        {
            using (var meta = zip.CreateEntry("package.json").Open())
                JsonSerializer.Serialize(meta, new { RegionCode = Tests.ExamManagement.ExamStation.Region, PackageDateTime = DateTime.Now });
            using var entry = zip.CreateEntry("specialist.cer").Open();
            entry.Write(cert.RawData);
        }
        return ms.ToArray();
    }
}
