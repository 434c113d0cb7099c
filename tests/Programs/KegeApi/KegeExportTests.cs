using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Models.Export;
using Kege.Domain.Shared.Models;
using ExamManagement.Application.Contracts.Services;
using Tests.ExamManagement;
using static Tests.Kege.KegeMaterial;
using SavedFile = Shared.Application.Contracts.Models.File;

namespace Tests.Programs;

/// <summary>KegeApi's export: the answers saved encrypted to a drive, then checked and packed, with the old files listed and deleted.</summary>
public class KegeExportTests
{
    [Fact]
    public async Task Answers_AreExportedCheckedAndPackedWithTheOldFilesListed()
    {
        using var host = KegeApiHost.Start();
        var c = host.Client;
        var id = await LoadedAsync(host.Exam);
        var drive = Path.Combine(host.Exam.Dir, "drive");
        var save = $"/api/KegeExport/saveAnswers?examModuleId={id}&drivePath={drive}";
        Assert.Equal("false", await c.Call("GET", $"/api/KegeExport/isUsed?examModuleId={id}"));
        Assert.Equal("Нет работ участников для сохранения", await c.Fails("GET", save));
        var (info, _) = await AnsweredAsync(host.Exam, id);
        Assert.Equal("true", await c.Call("GET", $"/api/KegeExport/isUsed?examModuleId={id}"));
        await c.Call("GET", save);
        var item = Assert.Single(await c.Call<List<KegeExamExportItem>>("GET", $"/api/KegeExport/getList?examModuleId={id}"));
        var hash = await c.Call<HashResponse>("GET", $"/api/KegeKim/getAnswersHash?kimId={info.KegeKimId}");
        Assert.Equal((Br, Kim1, 1, hash.HashValue), (item.BrNumber, item.KimNumber, item.AnswerCount, item.HashSum));
        Assert.NotNull(item.SaveDateTime);

        var folder = Path.Combine(drive, "KEGE_exam", $"77-25-{ExamStation.ExamDate:yyyyMMdd}-1234-0101");
        await File.WriteAllTextAsync(Path.Combine(folder, "broken"), "x");
        var found = await c.Call<List<KegeCheckAnswersResult>>("POST", $"/api/KegePackage/check?examModuleId={id}&path={drive}");
        Assert.Equal([(false, "Файл не читается"), (true, "Успешно")], found.Select(f => (f.Success, f.Reason)));
        Assert.Equal((Subject, ExamStation.Auditorium, 1), (found[1].SubjectCode, found[1].AuditoriumCode, found[1].ComputerNumber));
        Assert.StartsWith("Ответы не найдены", await c.Fails("POST", $"/api/KegePackage/check?examModuleId={id}&path={host.Exam.Dir}"));

        var pack = $"/api/KegePackage/pack?examModuleId={id}&targetPath={drive}";
        var answers = new[] { new KegeExportPackageParams { FullFileName = found[1].FullFileName } };
        Assert.StartsWith("Выполните загрузку пакета с сертификатами", await c.Fails("POST", pack, answers));
        var token = host.Exam.Get<Crypto.Application.Contracts.Services.ICryptoService>().GetCertificate();
        await host.Exam.Get<ICertificatePackageService>().SaveAsync(CertificatePackage(token.RawData), "rcoi.zip");
        var blank = await c.Call<SavedFile>("POST", pack, answers);
        Assert.Contains("Информатика", PdfText(await File.ReadAllBytesAsync(blank.Name)));
        var old = await c.Call<List<KegeExportItem>>("GET", $"/api/KegePackage/getOldFiles?examModuleId={id}&path={drive}");
        Assert.Equal([".kbnk", ".pdf"], old.Select(o => Path.GetExtension(o.FileName)).Order());
        await c.Call("DELETE", "/api/KegePackage/deleteOldFiles", old);
        Assert.Equal("[]", await c.Call("GET", $"/api/KegePackage/getOldFiles?examModuleId={id}&path={drive}"));
    }
}
