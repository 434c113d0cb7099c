extern alias VoiceApi;
using System.Net;
using System.Security.Cryptography;
using Tests.ExamManagement;
using static Tests.Voice.VoiceStation;

namespace Tests.Programs;

/// <summary>VoiceApi started over a new station folder with generated header keys, and the steps a user takes on its routes.</summary>
internal static class VoiceApiHost
{
    public const string KimApi = "/api/VoiceKim/";

    public static ProgramHost<VoiceApi::Program> Start() => new(new()
    {
        ["HEADER_CRYPTO_KEY_BASE64"] = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)),
        ["HEADER_CRYPTO_IV_BASE64"] = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16)),
    });

    /// <summary>The oral exam module activated, its internet package loaded and the participant's KIM found; returns the module's id.</summary>
    public static async Task<int> ParticipantAsync(this ProgramHost<VoiceApi::Program> host)
    {
        var id = await host.Exam.ActivatedModuleAsync(Subject, Material);
        await host.Client.Call("POST", $"{KimApi}loadInternetPackage?examModuleId={id}");
        await host.Client.Call("POST", $"{KimApi}findKim?examModuleId={id}&regNumber={RegNumber}");
        return id;
    }

    /// <summary>The participant answers task 1 (and records the KIM number) and the answers are saved to the drive; returns their folder.</summary>
    public static async Task<string> ExportAsync(this ProgramHost<VoiceApi::Program> host, int id)
    {
        var (c, q) = (host.Client, $"examModuleId={id}&kimNumber={KimNumber}");
        await c.Call("POST", $"{KimApi}setAudioInDeviceName?{q}&audioInDeviceName=Mic");
        await c.Record("save", id, 0, Webm(), type: "KimNumber");
        await c.Record("save", id, 1, Webm());
        await c.Call("POST", $"{KimApi}setEndExamDateTime?{q}");
        await c.Call("POST", $"/api/VoiceExport/export?examModuleId={id}&path={host.Drive()}");
        return Path.Combine(host.Drive(), "exam", $"77-{Subject}-{ExamStation.ExamDate:yyyyMMdd}-1234-0101-001");
    }

    public static string Drive(this ProgramHost<VoiceApi::Program> host) => Path.Combine(host.Exam.Dir, "drive");

    /// <summary>Posts a recording as the browser does (a form with the file) to save or saveChunks?isLastChunk=...</summary>
    public static async Task<string> Record(this HttpClient client, string route, int id, int task, byte[] file, string kim = KimNumber,
        string type = "Answer", int chunk = 0, string fileName = null, HttpStatusCode status = HttpStatusCode.OK)
    {
        using var form = new MultipartFormDataContent
        {
            { new StringContent($"{id}"), "ExamModuleId" }, { new StringContent(kim), "KimNumber" }, { new StringContent(type), "RecordType" },
            { new StringContent($"{task}"), "TaskNumber" }, { new StringContent($"{chunk}"), "ChunkIndex" },
            { new StringContent(DateTime.UtcNow.AddSeconds(-1).ToString("O")), "StartTime" }, { new StringContent(DateTime.UtcNow.ToString("O")), "EndTime" },
            { new ByteArrayContent(file) { Headers = { ContentType = new("audio/webm") } }, "File", fileName ?? $"{kim}_{task}.webm" },
        };
        using var response = await client.PostAsync($"/api/VoiceRecorder/{route}", form);
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(status == response.StatusCode, $"{route}: {response.StatusCode} {text}");
        return text;
    }

    public static bool IsOgg(byte[] data) => data.AsSpan(0, 4).SequenceEqual("OggS"u8);
}
