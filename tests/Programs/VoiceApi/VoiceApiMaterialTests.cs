/*
 * Reads VoiceApi's material routes: the single background melody and the test voice must be Ogg,
 * and the instruction PDF is returned for the subject with isOvz=false, while the isOvz=true
 * request with the Dark theme gets 204. getSoundAccompaniment is read through a local helper that
 * gives the served file's name, or null on 204.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using Voice.Application.Contracts.Enums;
using Voice.Application.Contracts.Models;
using static Tests.Programs.VoiceApiHost;
using static Tests.Voice.VoiceStation;

namespace Tests.Programs;

/// <summary>VoiceApi's materials: background melodies, instructions, the test voice and the sound accompaniment of the steps.</summary>
public class VoiceApiMaterialTests
{
    [Fact]
    public async Task Materials_MelodyInstructionTestVoiceAndSoundAccompaniment()
    {
        using var host = Start();
        var c = host.Client;
        // Exactly one background melody is listed, and it is then downloaded by that name.
        var melody = Assert.Single(await c.Call<List<string>>("GET", "/api/BackgroundMelody/list"));
        Assert.True(IsOgg(await c.GetByteArrayAsync($"/api/BackgroundMelody/get?fileName={melody}")));
        Assert.True(IsOgg(await c.GetByteArrayAsync("/api/TestVoice/get")));

        Assert.StartsWith("%PDF", Encoding.ASCII.GetString(await c.GetByteArrayAsync($"/api/Instructions/get?subjectCode={Subject}&isOvz=false")));
        await c.Call("GET", $"/api/Instructions/get?subjectCode={Subject}&isOvz=true&theme=Dark", status: HttpStatusCode.NoContent);

        async Task<string> Sound(SoundAccompanimentArgs args)
        {
            using var response = await c.PostAsJsonAsync($"{KimApi}getSoundAccompaniment", args);
            // FileNameStar is the RFC 5987 filename* value of Content-Disposition; a 204 has no
            // file, so null is returned.
            return response.StatusCode == HttpStatusCode.NoContent ? null : response.Content.Headers.ContentDisposition!.FileNameStar;
        }
        Assert.Equal("en.start.ogg", await Sound(new() { SubjectCode = Subject, StepType = StepType.ReadyToStart }));
        // The chosen file depends on the subject code and step: here the subject differs from the
        // one in the previous line, and so does the file's prefix.
        Assert.Equal("ru.The_test_is_over_thank_you.ogg", await Sound(new() { SubjectCode = 34, StepType = StepType.Finish }));
        // With the tech KIM number and no subject, the task sound comes from the tech KIM's set.
        Assert.Equal("voice_techKim.Task_N1.ogg", await Sound(new() { KimNumber = "tech_kim", StepType = StepType.Task, Number = 1 }));
        // No sound exists for question 9, so the route answers 204 and the helper returns null.
        Assert.Null(await Sound(new() { SubjectCode = Subject, StepType = StepType.Question, Number = 9 }));
    }
}
