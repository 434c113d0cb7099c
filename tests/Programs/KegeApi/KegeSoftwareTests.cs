/*
 * Exercises KegeApi's registered-software and tech-KIM endpoints on a fresh host. The software
 * test reads the settings and finds nothing registered. It then writes a list file the way the
 * endpoint reads it: serialized with XSerializer, UTF-8 encoded, then Base64. The file is read
 * back and saved, then saved again with less, to show that a save replaces the stored set. The
 * tech-KIM test checks the empty answer before a save and the stored value after it.
 */
using System.Net;
using System.Text;
using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Models.Software;
using Kim.ProtocolEntities.Enums;
using Kim.Serializer.Serializer;
using KimSoftware = Kim.ProtocolEntities.Items.RegisteredSoftware;

namespace Tests.Programs;

/// <summary>KegeApi's registered software (its settings, its list file, saved and read) and the tech KIM.</summary>
public class KegeSoftwareTests
{
    private const string Api = "/api/KegeSoftware/";

    [Fact]
    public async Task RegisteredSoftware_IsReadFromItsListFileSavedAndRead()
    {
        using var host = KegeApiHost.Start();
        var c = host.Client;
        var settings = await c.Call<SoftwareSettings>("GET", $"{Api}getSoftwareSettings");
        Assert.Contains("LibreOffice Writer", settings.SoftwareOptions[SoftwareTypes.TextEditor].Select(s => s.Name));
        // A new station folder has nothing registered, so the read answers 204 No Content.
        await c.Call("GET", $"{Api}getRegisteredSoftware", status: HttpStatusCode.NoContent);

        var sft = Path.Combine(host.Exam.Dir, "list.sft");
        Directory.CreateDirectory(host.Exam.Dir);
        await File.WriteAllTextAsync(sft, Convert.ToBase64String(Encoding.UTF8.GetBytes(XSerializer.SerializeToStr(new List<KimSoftware>
        {
            new() { Name = "Python", Version = "3.11", SoftwareType = SoftwareTypes.ProgrammingEnvironment, ProgrammingLanguage = ProgrammingLanguage.Python | ProgrammingLanguage.Cpp },
            new() { Name = "Calc", Version = "7", SoftwareType = SoftwareTypes.Spreadsheet },
        }))));
        var list = await c.Call<List<RegisteredSoftware>>("GET", $"{Api}getSoftwareListFromFile?filePath={sft}");
        // The flags value Python | Cpp comes back as one entry per language, in that order.
        Assert.Equal([ProgrammingLanguage.Python, ProgrammingLanguage.Cpp], list[0].ProgrammingLanguages.Select(l => l.Language));
        await c.Call("POST", $"{Api}saveRegisteredSoftware", list);
        // what is not sent again is removed: the other program and the other language
        var python = (await c.Call<RegisteredSoftwareDto>("GET", $"{Api}getRegisteredSoftware")).Software.Single(s => s.Name == "Python");
        python.ProgrammingLanguages.RemoveAt(1);
        await c.Call("POST", $"{Api}saveRegisteredSoftware", new[] { python });
        var saved = Assert.Single((await c.Call<RegisteredSoftwareDto>("GET", $"{Api}getRegisteredSoftware")).Software);
        Assert.Equal(ProgrammingLanguage.Python, Assert.Single(saved.ProgrammingLanguages).Language);

        // A .txt path is refused with the wrong-file-format text. A .sft file whose content is not
        // Base64 only has to fail, with no message checked.
        Assert.Equal("Неверный формат файла.", await c.Fails("GET", $"{Api}getSoftwareListFromFile?filePath={host.Exam.Dir}/list.txt"));
        await File.WriteAllTextAsync(sft, "not base64");
        await c.Fails("GET", $"{Api}getSoftwareListFromFile?filePath={sft}");
    }

    [Fact]
    public async Task TechKim_IsSavedAndRead()
    {
        using var host = KegeApiHost.Start();
        var id = await host.Exam.CreateModuleAsync(host.Exam.WritePackage(Tests.Kege.KegeMaterial.Subject));
        await host.Client.Call("GET", $"/api/KegeTechKim/get?examModuleId={id}", status: HttpStatusCode.NoContent);
        await host.Client.Call("POST", "/api/KegeTechKim/save", new KegeTechKim { Id = id, QualityDisplay = "100%", SaveAnswers = "Да", SaveAttachments = "Да" });
        Assert.Equal("100%", (await host.Client.Call<KegeTechKim>("GET", $"/api/KegeTechKim/get?examModuleId={id}")).QualityDisplay);
    }
}
