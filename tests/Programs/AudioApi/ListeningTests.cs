extern alias AudioApi;
using System.Net;
using System.Net.Http.Json;
using Audio.Application.Contracts.Services;
using Tests.Audio;
using ISymmetricKeyService = SymmetricKeys.Application.Contracts.Services.ISymmetricKeyService;

namespace Tests.Programs.AudioApi;

/// <summary>AudioApi's listening: is it allowed, the listening KIM loaded, its ogg, unloaded; playback events.</summary>
public class ListeningTests
{
    [Fact]
    public async Task ListeningKim_IsLoadedGivenAndUnloaded()
    {
        using var host = new ProgramHost<AudioApi::Program>();
        var id = await host.Exam.ActivatedModuleAsync(AudioTests.Listening, AudioTests.Material);
        var c = host.Client;

        Assert.True(await c.GetFromJsonAsync<bool>($"/api/Listening/isListeningAllowed?examModuleId={id}"));
        Assert.False(await c.GetFromJsonAsync<bool>($"/api/Listening/isListeningAllowed?examModuleId={id + 100}"));
        (await c.PostAsync($"/api/Listening/loadAudioKim?examModuleId={id}", null)).EnsureSuccessStatusCode();
        var ogg = await c.GetAsync($"/api/Listening/getOgg?examModuleId={id}");
        Assert.Equal(("audio/ogg", "listening.ogg"), (ogg.Content.Headers.ContentType!.MediaType, ogg.Content.Headers.ContentDisposition!.FileNameStar));
        Assert.Equal(AudioTests.Ogg, await ogg.Content.ReadAsByteArrayAsync());

        (await c.PostAsync($"/api/Listening/unloadAudioKim?examModuleId={id}", null)).EnsureSuccessStatusCode();
        ogg = await c.GetAsync($"/api/Listening/getOgg?examModuleId={id}");
        Assert.Equal(HttpStatusCode.InternalServerError, ogg.StatusCode);
        Assert.Contains("КИМ не загружен.", await ogg.Content.ReadAsStringAsync());
        host.Exam.Get<ISymmetricKeyService>().DeactivateKey(id);
        await AssertRefusedAsync(c, id, "Ключ доступа к ЭМ не активирован.");
    }

    [Fact]
    public async Task LoadAudioKim_NeedsAPackageWithListeningMaterial()
    {
        using var host = new ProgramHost<AudioApi::Program>();
        await host.Exam.SaveStationAsync();
        var id = await host.Exam.CreateModuleAsync(host.Exam.WritePackage(AudioTests.Listening));

        await AssertRefusedAsync(host.Client, id, "В интернет-пакете отсутствуют данные по аудированию.");
        await AssertRefusedAsync(host.Client, id + 100, "Интернет-пакет не загружен");
    }

    private static async Task AssertRefusedAsync(HttpClient c, int id, string message)
    {
        var load = await c.PostAsync($"/api/Listening/loadAudioKim?examModuleId={id}", null);
        Assert.Equal((HttpStatusCode.BadRequest, message), (load.StatusCode, await load.Content.ReadAsStringAsync()));
    }

    [Fact]
    public async Task PlaybackEvents_KeepFirstLastAndStopTimes()
    {
        using var host = new ProgramHost<AudioApi::Program>();
        await host.Exam.SaveStationAsync();
        var id = await host.Exam.CreateModuleAsync(host.Exam.WritePackage(AudioTests.Listening));
        var audio = host.Exam.Get<IAudioService>();
        async Task Post(string e) => (await host.Client.PostAsJsonAsync("/api/Listening/registerPlaybackEvent",
            new { ExamModuleId = id, FileName = "a.ogg", Events = e })).EnsureSuccessStatusCode();

        await Post("Playback");
        var first = await audio.GetPlaybackInfoAsync(id);
        Assert.NotNull(first.FirstPlaybackTime);
        Assert.Null(first.LastPlaybackTime);

        await Post("Playback");
        await Post("Stop");
        var info = await audio.GetPlaybackInfoAsync(id);
        Assert.Equal((first.FirstPlaybackTime, "a.ogg"), (info.FirstPlaybackTime, info.FileName));
        Assert.NotNull(info.LastPlaybackTime);
        Assert.NotNull(info.StopPlaybackTime);
    }
}
