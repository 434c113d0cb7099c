/*
 * Exercises VoiceApi's KIM routes on a host from VoiceApiHost.Start. The module id returned by
 * activation is the examModuleId every route takes. The session test loads the internet package,
 * finds the participant's KIM by registration number, and reads its structure, PDF, audio and text
 * until unloading makes the PDF route answer 204. The other tests cover the refusals of findKim
 * and loadInternetPackage, per-KIM settings with defaults for another KIM number, and the
 * station's tech KIM with its check and its passport record.
 */
using System.Net;
using Voice.Application.Contracts.Models;
using Voice.Application.Contracts.Models.Kim;
using ISymmetricKeyService = SymmetricKeys.Application.Contracts.Services.ISymmetricKeyService;
using TextResource = Voice.Application.Contracts.Models.TextRes.TextResource;
using static Tests.Programs.VoiceApiHost;
using static Tests.Voice.VoiceStation;

namespace Tests.Programs;

/// <summary>VoiceApi's KIM jobs: the session (internet package, participant KIM, its audio and PDF), its settings and the tech KIM.</summary>
public class VoiceApiKimTests
{
    [Fact]
    public async Task KimSession_LoadsThePackageFindsAndReadsTheKimUntilUnloaded()
    {
        using var host = Start();
        var c = host.Client;
        var id = await host.Exam.ActivatedModuleAsync(Subject, Material);
        var q = $"examModuleId={id}&kimNumber={KimNumber}";
        // Before the internet package is loaded, no KIM is loaded for the module.
        Assert.Equal("false", await c.Call("GET", $"{KimApi}isKimLoaded?examModuleId={id}"));
        await c.Call("POST", $"{KimApi}loadInternetPackage?examModuleId={id}");
        Assert.Equal("true", await c.Call("GET", $"{KimApi}isKimLoaded?examModuleId={id}"));

        // findKim maps the registration number to the participant's KIM number and variant 1.
        var info = await c.Call<VoiceKimInfo>("POST", $"{KimApi}findKim?examModuleId={id}&regNumber={RegNumber}");
        Assert.Equal((RegNumber, KimNumber, 1), (info.RegNumber, info.KimNumber, info.Variant));
        Assert.Equal("true", await c.Call("GET", $"{KimApi}hasWav?examModuleId={id}&regNumber={RegNumber}"));
        // The participant's KIM has exactly one task with one item, and the audio file and answer
        // duration are read from it.
        var item = (await c.Call<VoiceKimStructure>("GET", $"{KimApi}readKim?{q}")).Tasks.Single().TaskItems.Single();
        Assert.Equal(("task1.ogg", 60), (item.WavName, item.Answers.Single().AnswerDuration));
        // The PDF and task audio are served byte for byte as the test materials hold them.
        Assert.Equal(Pdf, await c.GetByteArrayAsync($"{KimApi}getKimPdf?{q}"));
        Assert.Equal(TaskAudio, await c.GetByteArrayAsync($"{KimApi}getKimAudio?{q}&taskNumber=1&fileName=task1.ogg"));
        Assert.Equal("Task", (await c.Call<TextResource>("GET", $"{KimApi}getTextResource?{q}")).Task.TaskNo);

        // Unloading the package makes the loaded flag false and makes the KIM's PDF answer 204.
        await c.Call("POST", $"{KimApi}unloadInternetPackage?examModuleId={id}");
        Assert.Equal("false", await c.Call("GET", $"{KimApi}isKimLoaded?examModuleId={id}"));
        await c.Call("GET", $"{KimApi}getKimPdf?{q}", status: HttpStatusCode.NoContent);
    }

    [Fact]
    public async Task FindKim_RefusesWrongAndUnknownNumbersAStartedExamAndAKeyNotActivated()
    {
        using var host = Start();
        var c = host.Client;
        var id = await host.ParticipantAsync();

        // One number is refused as wrong and the other as unknown, each with its own message
        // prefix.
        Assert.StartsWith("Введён некорректный номер бланка регистрации", await c.Fails("POST", $"{KimApi}findKim?examModuleId={id}&regNumber=2500000000004"));
        Assert.StartsWith("Введённый номер бланка регистрации не найден", await c.Fails("POST", $"{KimApi}findKim?examModuleId={id}&regNumber=2500014000006"));
        // Once the exam has begun for this KIM, findKim for the same registration number is
        // refused with this exact text.
        await c.Call("POST", $"{KimApi}setBeginExamDateTime?examModuleId={id}&kimNumber={KimNumber}");
        Assert.Equal($"По БР №{RegNumber} экзамен уже был завершен", await c.Fails("POST", $"{KimApi}findKim?examModuleId={id}&regNumber={RegNumber}"));
        // Reading a KIM number the package does not contain fails.
        await c.Fails("GET", $"{KimApi}readKim?examModuleId={id}&kimNumber=0000009");

        // The package is unloaded and the module's key deactivated, so that loading again is
        // refused with this exact text.
        await c.Call("POST", $"{KimApi}unloadInternetPackage?examModuleId={id}");
        host.Exam.Get<ISymmetricKeyService>().DeactivateKey(id);
        Assert.Equal("Ключ доступа к ЭМ не активирован.", await c.Fails("POST", $"{KimApi}loadInternetPackage?examModuleId={id}"));
    }

    [Fact]
    public async Task Settings_AreKeptForTheParticipantKim()
    {
        using var host = Start();
        var c = host.Client;
        var id = await host.ParticipantAsync();
        var q = $"examModuleId={id}&kimNumber={KimNumber}";

        // Volume and melody are stored for this module and KIM number only.
        await c.Call("POST", $"{KimApi}setSpeakerVolume?{q}&speakerVolume=0.8");
        await c.Call("POST", $"{KimApi}setBgMelodySettings?{q}", new BackgroundMelodySettings { FileName = "Melody1.ogg", Volume = 0.2f });
        Assert.Equal("0.8", await c.Call("GET", $"{KimApi}getSpeakerVolume?{q}"));
        var melody = await c.Call<BackgroundMelodySettings>("GET", $"{KimApi}getBgMelodySettings?{q}");
        Assert.Equal(("Melody1.ogg", 0.2f), (melody.FileName, melody.Volume));
        // Another KIM number gets 0.3 and no melody file, which is what the routes return when
        // nothing has been set for that KIM.
        Assert.Equal("0.3", await c.Call("GET", $"{KimApi}getSpeakerVolume?examModuleId={id}&kimNumber=0000009"));
        Assert.Null((await c.Call<BackgroundMelodySettings>("GET", $"{KimApi}getBgMelodySettings?examModuleId={id}&kimNumber=0000009")).FileName);
    }

    [Fact]
    public async Task TechKim_IsTheStationsOwnItsRecordCompletesTheCheckAndItsPassportIsKept()
    {
        using var host = Start();
        var c = host.Client;
        // The tech KIM needs no participant material, so only the subject's module is activated.
        var id = await host.Exam.ActivatedModuleAsync(Subject);
        // A checklist is created so that the tech KIM check route has something to report on.
        await host.Exam.Get<global::ExamManagement.Application.Contracts.Services.IChecklistService>().CreateCheckListAsync(id);
        var q = $"examModuleId={id}&kimNumber=tech_kim";

        // addOrGetTechKim returns the fixed KIM number tech_kim that the later routes use.
        Assert.Equal("tech_kim", (await c.Call<VoiceKimInfo>("POST", $"{KimApi}addOrGetTechKim?examModuleId={id}")).KimNumber);
        Assert.Equal("task1.ogg", (await c.Call<VoiceKimStructure>("GET", $"{KimApi}readKim?{q}")).Tasks.Single().TaskItems.Single().WavName);
        Assert.True(IsOgg(await c.GetByteArrayAsync($"{KimApi}getKimAudio?{q}&taskNumber=1&fileName=task1.ogg")));
        // The tech KIM's task label differs from the participant KIM's "Task" in the session test.
        Assert.Equal("Задание", (await c.Call<TextResource>("GET", $"{KimApi}getTextResource?{q}")).Task.TaskNo);
        // The check stays false until a recording for the tech KIM is saved, and turns true after
        // it.
        Assert.Equal("false", await c.Call("GET", $"/api/CheckerVoiceTechKim/get?examModuleId={id}"));
        await c.Record("save", id, 1, Webm(), "tech_kim");
        Assert.Equal("true", await c.Call("GET", $"/api/CheckerVoiceTechKim/get?examModuleId={id}"));

        // The passport record is keyed by the module id, set as Id.
        await c.Call("POST", "/api/VoiceTechKim/save", new VoiceTechKim { Id = id, Noise = "нет" });
        Assert.Equal("нет", (await c.Call<VoiceTechKim>("GET", $"/api/VoiceTechKim/get?examModuleId={id}")).Noise);
        await c.Call("DELETE", $"/api/VoiceTechKim/delete?examModuleId={id}");
        // After delete, reading the passport gives 204.
        await c.Call("GET", $"/api/VoiceTechKim/get?examModuleId={id}", status: HttpStatusCode.NoContent);
    }
}
