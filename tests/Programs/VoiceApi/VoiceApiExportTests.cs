/*
 * Covers VoiceApi's export and package routes over HTTP with the VoiceApiHost helpers.
 * ParticipantAsync prepares a module with a found participant, and ExportAsync records the KIM
 * number and task 1 and exports them into a drive folder under the station folder. The first test
 * reads isUsed and the answer checks before the export, after it, and after an answer is
 * re-recorded. The second records on the tech KIM and exports it. The third checks the saved
 * answers, packs them with and without a certificate package, removes old export files and checks
 * a damaged folder.
 */
using Voice.Application.Contracts.Models;
using Voice.Application.Contracts.Models.Export;
using Voice.Domain.Shared.Models.Export;
using static Tests.Programs.VoiceApiHost;
using static Tests.Voice.VoiceStation;

namespace Tests.Programs;

/// <summary>VoiceApi's export jobs: the answers saved to a drive with their checks, the tech export, and the answer packages.</summary>
public class VoiceApiExportTests
{
    private const string Api = "/api/VoiceExport/";

    [Fact]
    public async Task Export_WritesTheAnswersWithTheirHeaderAndGuardsTheDrive()
    {
        using var host = Start();
        var c = host.Client;
        var id = await host.ParticipantAsync();
        // This query is shared by the drive checks below; it names the module and the drive folder
        // the export writes to.
        var q = $"examModuleId={id}&path={host.Drive()}";
        Assert.Equal("false", await c.Call("GET", $"{Api}isUsed?examModuleId={id}"));
        // Before any export, the drive check reports NOT_FOUND in ErrorMessage.
        Assert.Equal("NOT_FOUND", (await c.Call<CheckRecordResult>("GET", $"{Api}checkExistingAnswers?{q}")).ErrorMessage);

        var folder = await host.ExportAsync(id);
        Assert.Equal("true", await c.Call("GET", $"{Api}isUsed?examModuleId={id}"));
        var item = Assert.Single(await c.Call<List<VoiceExamExportItem>>("GET", $"{Api}getList?examModuleId={id}"));
        // AnswerCount is 1 because only task 1 is recorded as Answer; the task 0 recording made by
        // ExportAsync has the KimNumber type.
        Assert.Equal((RegNumber, 1), (item.BrNumber, item.AnswerCount));
        Assert.NotNull(item.SaveDateTime);
        // The folder still holds both recordings and header.xd; the names are sorted so that the
        // comparison does not depend on directory order.
        Assert.Equal([$"{KimNumber}_0.audio", $"{KimNumber}_1.audio", "header.xd"], Directory.GetFiles(folder).Select(Path.GetFileName).Order());
        Assert.Equal("EXISTS", (await c.Call<CheckRecordResult>("GET", $"{Api}checkExistingAnswers?{q}")).ErrorMessage);
        var same = await c.Call<CheckRecordResult>("GET", $"{Api}verifyAnswersIntegrity?{q}");
        // Re-checking the unchanged answers allows export with no warnings.
        Assert.Equal((true, false), (same.CanExport, same.HasWarnings));

        // Re-recording task 1 with different audio makes the saved answers differ from the drive
        // copy, so the integrity check refuses.
        await c.Record("save", id, 1, Webm(660));
        var changed = await c.Call<CheckRecordResult>("GET", $"{Api}verifyAnswersIntegrity?{q}");
        Assert.False(changed.CanExport);
        Assert.StartsWith("Сохранение не будет выполнено", changed.ErrorMessage);
    }

    [Fact]
    public async Task TechExport_WritesTheTechKimRecordsAsPlainOgg()
    {
        using var host = Start();
        var c = host.Client;
        // The module is activated without Material, because only the tech KIM is used here.
        var id = await host.Exam.ActivatedModuleAsync(Subject);
        await c.Call("POST", $"{KimApi}addOrGetTechKim?examModuleId={id}");
        await c.Record("save", id, 1, Webm(), "tech_kim");

        await c.Call("POST", $"{Api}techExport?examModuleId={id}&path={host.Drive()}");
        // Exactly one file is written straight into the drive folder, not into a subfolder.
        var file = Assert.Single(Directory.GetFiles(host.Drive()));
        // The name carries the subject, the exam date as yyyyMMdd and the task number, with an
        // .ogg extension.
        Assert.Equal($"TechKimVoice_77_1234_{Subject}_{ExamManagement.ExamStation.ExamDate:yyyyMMdd}_001_1.ogg", Path.GetFileName(file));
        Assert.True(IsOgg(File.ReadAllBytes(file)));
    }

    [Fact]
    public async Task Package_ChecksTheSavedAnswersAndPacksThemForTheCertificatePackage()
    {
        using var host = Start();
        var c = host.Client;
        var id = await host.ParticipantAsync();
        var folder = await host.ExportAsync(id);
        var drive = $"examModuleId={id}&path={host.Drive()}";
        // Checking the station folder, which holds no exported answers, fails with this message.
        Assert.StartsWith("Ответы не найдены", await c.Fails("POST", $"/api/VoicePackage/check?examModuleId={id}&path={host.Exam.Dir}"));

        var check = Assert.Single(await c.Call<List<CheckAnswersResult>>("POST", $"/api/VoicePackage/check?{drive}"));
        Assert.True(check.Success);
        // Values read from the header of the exported work: one work, auditorium 101 and computer
        // 1.
        Assert.Equal((1, 101, 1), (check.WorkCount, check.AuditoriumCode, check.ComputerNumber));
        // Both saved recordings, task 0 and task 1, are listed by their order.
        Assert.Equal([0, 1], check.AudioFiles.Select(f => f.Order));
        var pack = $"/api/VoicePackage/pack?examModuleId={id}&targetPath={host.Drive()}";
        // Packing is refused until a certificate package has been saved on the station.
        Assert.StartsWith("Выполните загрузку пакета с сертификатами", await c.Fails("POST", pack, new[] { check }));

        await host.Exam.Get<global::ExamManagement.Application.Contracts.Services.ICertificatePackageService>().SaveAsync(CertificatePackage(host.Exam), "c.zip");
        // Pack returns a File whose Name is the path of the cover PDF.
        var cover = await c.Call<global::Shared.Application.Contracts.Models.File>("POST", pack, new[] { check });
        Assert.StartsWith("%PDF", File.ReadAllText(cover.Name)[..4]);
        // The pack left one .pdf and one .vbnk on the drive, and these are listed as old export
        // files.
        var old = await c.Call<List<ExportItem>>("GET", $"/api/VoicePackage/getOldExportFiles?{drive}");
        Assert.Equal([".pdf", ".vbnk"], old.Select(i => Path.GetExtension(i.FileName)).Order());
        // The items to remove are sent as the body of the DELETE.
        await c.Call("DELETE", "/api/VoicePackage/deleteOldExportFiles", old);
        Assert.Equal("[]", await c.Call("GET", $"/api/VoicePackage/getOldExportFiles?{drive}"));

        // Task 1's audio is overwritten with one byte and task 0's is deleted, which gives one
        // failed and one missing file.
        File.WriteAllBytes(Path.Combine(folder, $"{KimNumber}_1.audio"), [1]);
        File.Delete(Path.Combine(folder, $"{KimNumber}_0.audio"));
        var damaged = Assert.Single(await c.Call<List<CheckAnswersResult>>("POST", $"/api/VoicePackage/check?{drive}"));
        Assert.False(damaged.Success);
        // Listed by order: task 0 is missing and not failed, and task 1 is present but failed.
        Assert.Equal([(true, false), (false, true)], damaged.AudioFiles.Select(f => (f.IsMissing, f.IsFailed)));
    }
}
