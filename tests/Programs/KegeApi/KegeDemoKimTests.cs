using System.Net;
using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Models.Kim;
using static Tests.Kege.KegeMaterial;

namespace Tests.Programs;

/// <summary>KegeApi's demo KIM: created, read with its PDF and attachment, and deleted.</summary>
public class KegeDemoKimTests
{
    private const string Api = "/api/DemoKim/";

    [Fact]
    public async Task DemoKim_IsCreatedReadWithItsAttachmentAndDeleted()
    {
        using var host = KegeApiHost.Start();
        var c = host.Client;
        await host.Exam.SaveStationAsync();
        var id = await host.Exam.CreateModuleAsync(host.Exam.WritePackage(Subject));
        var work = (await c.Call<PathResponse>("GET", "/api/KegeWorkingDirectory/createWorkingDirectory")).Path;

        var info = await c.Call<KegeKimInfo>("POST", $"{Api}createDemoKim?examModuleId={id}");
        Assert.Equal(("0987654345", "2000000000008", 999), (info.KimNumber, info.RegNumber, info.Variant));
        var structure = await c.Call<KegeKimStructure>("GET", $"{Api}getKimStructure?kegeKimId={info.KegeKimId}");
        Assert.Equal(structure.Questions.Select(q => q.Id), (await c.Call<List<KegeTaskStructure>>("GET", $"{Api}getTasksByKimId?kegeKimId={info.KegeKimId}")).Select(q => q.Id));
        Assert.Contains("Demo KIM 999", PdfText(await c.GetByteArrayAsync($"{Api}getKimPdf?kimNumber={info.KimNumber}&isOvz=true")));
        var a = structure.Questions[0].Attachments.Single();
        var attachment = $"{Api}getKimAttachment?examModuleId={id}&fileName={Uri.EscapeDataString(a.FileName)}&file={Uri.EscapeDataString(a.File)}&fileHash={a.Md5}";
        await c.Call("GET", attachment);
        Assert.True(File.Exists(Path.Combine(work, Day, "TECH_KIM_0987654345", "KIM_0987654345_" + a.FileName)));

        await c.Call("DELETE", $"{Api}deleteWorkingDirectory?examModuleId={id}", status: HttpStatusCode.NoContent);
        Assert.False(Directory.Exists(Path.Combine(work, Day, "TECH_KIM_0987654345")));
        await c.Call("DELETE", $"{Api}deleteDemoKim?kegeKimId={info.KegeKimId}");
        Assert.StartsWith("Вложение не найдено", await c.Fails("GET", attachment));
        Assert.Equal("В БД нет записей о КИМ", await c.Fails("GET", $"{Api}getKimStructure?kegeKimId={info.KegeKimId}"));
    }
}
