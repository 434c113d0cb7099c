extern alias AudioApi;
using System.Net;
using System.Net.Http.Json;
using Audio.Application.Contracts.Models;

namespace Tests.Programs.AudioApi;

/// <summary>AudioApi's test audio: the test ogg and its subject, the audio device saved and read back.</summary>
public class TestAudioTests
{
    [Fact]
    public async Task TestAudio_GivesTheOggAndKeepsTheDevice()
    {
        using var host = new ProgramHost<AudioApi::Program>();
        var c = host.Client;

        var ogg = await c.GetAsync("/api/TestAudio/getOgg");
        Assert.Equal("test_audio_Ege.ogg", ogg.Content.Headers.ContentDisposition!.FileName);
        Assert.Equal("OggS"u8.ToArray(), (await ogg.Content.ReadAsByteArrayAsync())[..4]);
        Assert.Equal(9, await c.GetFromJsonAsync<int>("/api/TestAudio/getOggInfo"));
        Assert.Equal(HttpStatusCode.NoContent, (await c.GetAsync("/api/TestAudio/get")).StatusCode);

        (await c.PostAsJsonAsync("/api/TestAudio/save", new AudioDevice { Name = "Speakers", SysName = "hw:0", Volume = 0.5 })).EnsureSuccessStatusCode();
        var device = await c.GetFromJsonAsync<AudioDevice>("/api/TestAudio/get");
        Assert.Equal(("Speakers", "hw:0", 0.5), (device!.Name, device.SysName, device.Volume));
    }
}
