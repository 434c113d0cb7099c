/*
 * Runs ScanApi's scan-session and page-queue routes end to end over HTTP against an in-process
 * host. StartAsync prepares the host with the recognition server, a station, a subject 1 module
 * and a printed auditorium, and returns that auditorium's id, which the session routes take.
 * SessionAsync, UploadAsync and CloseAsync each wrap one call, and QueuedAsync places uploads
 * between starting the recognition module and polling isEmptyQueue, so checks made after it see a
 * drained queue. The helpers are internal and static, and the other ScanApi test classes import
 * them with using static.
 */
extern alias ScanApi;
using System.Net.Http.Json;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Tests.ExamManagement;
using Tests.Scan;
using DomainScanService = Scan.Domain.Shared.Contracts.IScanService;

namespace Tests.Programs.ScanApi;

/// <summary>ScanApi's scan sessions and the processing of scanned pages through its queue, with re-recognition.</summary>
public class ScanProcessTests
{
    /// <summary>ScanApi with the recognition server, a station with an exam module of subject 1 and its printed auditorium 0101.</summary>
    internal static async Task<(ProgramHost<ScanApi::Program> Host, int Module, int Room)> StartAsync(Dictionary<string, string> settings = null)
    {
        // A new dictionary is copied from the caller's settings, or from an empty one, and
        // RecognitionApiBaseUrl is set on it last. So it overrides the same key if the caller
        // passed it, and the caller's dictionary is left unchanged.
        var host = new ProgramHost<ScanApi::Program>(new(settings ?? []) { ["RecognitionApiBaseUrl"] = Hosts.RecognitionServer });
        await host.Exam.SaveStationAsync();
        var module = await host.Exam.CreateModuleAsync(host.Exam.WritePackage(1));
        var rooms = host.Exam.Get<IScanAuditoriumService>();
        await rooms.SetPrintedAsync(module, ExamStation.Auditorium, 2);
        // Room is the auditorium record's Id, read back after it is marked printed, and not the
        // auditorium code; the session routes take this Id as scanAuditoriumExamId.
        return (host, module, (await rooms.GetAsync(module, ExamStation.Auditorium)).Id);
    }

    /// <summary>
    /// Shared by all three ScanApi test classes; its Name pnm:0 is stored as the session's
    /// ScannerName and is passed to the scanner start in ScannerTests.
    /// </summary>
    internal static readonly Scanner TestScanner = new() { Name = "pnm:0", Vendor = "Noname", Model = "PNM file reader" };

    /// <summary>
    /// Returns the raw response so callers can either check a failure status (as with room 9999) or
    /// read the new session id from the body as an int.
    /// </summary>
    internal static Task<HttpResponseMessage> SessionAsync(HttpClient c, int room) =>
        c.PostAsJsonAsync($"/api/ScanProcess/createScanSession?scanAuditoriumExamId={room}", TestScanner);

    /// <summary>
    /// The body is read as ScanSessionResult whatever the status code, so a failed close is seen
    /// through Success and Error rather than an exception.
    /// </summary>
    internal static async Task<ScanSessionResult> CloseAsync(HttpClient c, int id) =>
        await (await c.PostAsync($"/api/ScanProcess/closeScanSession?scanSessionId={id}", null)).Content.ReadFromJsonAsync<ScanSessionResult>();

    /// <summary>
    /// Sends the page bytes as the form field "input" named scan.png; the processImage route used
    /// in the first test takes a server file path in JSON instead.
    /// </summary>
    private static Task<HttpResponseMessage> UploadAsync(HttpClient c, int module, int session, byte[] page) =>
        c.PostAsync($"/api/ScanProcess/processImage-develop?examModuleId={module}&scanSessionId={session}",
            new MultipartFormDataContent { { new ByteArrayContent(page), "input", "scan.png" } });

    /// <summary>Starts the recognition module, runs the uploads and waits until the queue has done them.</summary>
    private static async Task QueuedAsync(HttpClient c, params Func<Task<HttpResponseMessage>>[] uploads)
    {
        (await c.GetAsync("/api/ScanProcess/initRecognitionModule")).EnsureSuccessStatusCode();
        // Checked before any upload: right after initRecognitionModule the queue reports not
        // empty, so the wait below cannot pass only because nothing had started yet.
        Assert.False(await c.GetFromJsonAsync<bool>("/api/ScanProcess/isEmptyQueue"));
        // Uploads run one after another, and each must succeed before the next starts.
        foreach (var upload in uploads)
            (await upload()).EnsureSuccessStatusCode();
        // Polls at most 600 times with 100 ms pauses, about 60 seconds, and stops as soon as the
        // queue reports empty.
        for (var i = 0; i < 600 && !await c.GetFromJsonAsync<bool>("/api/ScanProcess/isEmptyQueue"); i++)
            await Task.Delay(100);
        // Checked once more so that a timeout fails the test instead of letting it go on with work
        // still queued.
        Assert.True(await c.GetFromJsonAsync<bool>("/api/ScanProcess/isEmptyQueue"));
    }

    [Fact]
    public async Task UploadedImageAndServerFile_AreProcessedInASession_AndReRecognised()
    {
        var (host, module, room) = await StartAsync();
        using var _ = host;
        var c = host.Client;
        var id = await (await SessionAsync(c, room)).Content.ReadFromJsonAsync<int>();
        // a server file: a page without codes
        var file = Path.Combine(host.Exam.Dir, "scan2.png");
        // Blank(null) makes a page with no code, and the file is written into the station folder
        // so that processImage can read it by path.
        await File.WriteAllBytesAsync(file, ScanStation.Blank(null));

        // One page is uploaded as bytes with a code and one is named as a server file, both into
        // the same session.
        await QueuedAsync(c, () => UploadAsync(c, module, id, ScanStation.Blank("2000000000015")),
            () => c.PostAsJsonAsync("/api/ScanProcess/processImage", new ProcessImageInput { FileName = file, ExamModuleId = module, ScanSessionId = id }));
        var closed = await CloseAsync(c, id);

        Assert.True(closed.Success, closed.Error);
        // Processing removed the server file, so it is gone by the time the session is closed.
        Assert.False(File.Exists(file));
        var session = Assert.Single((await c.GetFromJsonAsync<List<ScanSession>>($"/api/ScanProcess/getScanSessions?scanAuditoriumExamId={room}"))!);
        // EndDateTime is checked only for being set, which the close does; the other two fields
        // come from the auditorium and TestScanner.
        Assert.Equal((ExamStation.Auditorium, "pnm:0", true), (session.AuditoriumCode, session.ScannerName, session.EndDateTime != null));
        // Images keep the upload order: the uploaded page with its code first, then the
        // server-file page with no code.
        Assert.Equal(["2000000000015", null], session.Images.Select(i => i.Ean13));
        // the page gets its blank number by hand and is recognised again with that blank's template
        var scans = host.Exam.Get<DomainScanService>();
        // The page without a code is the server file's page, and it is the only one to be given a
        // blank number.
        var page = (await scans.GetDomainScansAsync(room)).Single(s => s.Ean13 == null);
        // The number is set through the service directly, not over HTTP, before re-recognition is
        // asked for.
        await host.Exam.Get<IScanService>().SetBlankNumberAsync(page.Id, "2200000000019");
        (await c.PostAsync($"/api/ScanProcess/re-recognizeImage?scanId={page.Id}", null)).EnsureSuccessStatusCode();
        // The stored recognition JSON now names EgeBlank1, the template chosen through the blank
        // number set above.
        Assert.Contains("EgeBlank1", (await scans.GetDomainScansAsync(room)).Single(s => s.Id == page.Id).ScanFile.RecognitionJson);
    }

    [Fact]
    public async Task UnknownRoomsAndSessionsAndLowResolutionPages_AreReported()
    {
        var (host, module, room) = await StartAsync();
        using var _ = host;
        var c = host.Client;
        // 9999 is not an auditorium id on this station; this response is checked at the end for a
        // 400 whose text comes from saving entity changes.
        var unknownRoom = await SessionAsync(c, 9999);
        var id = await (await SessionAsync(c, room)).Content.ReadFromJsonAsync<int>();

        // a page for an unknown session is dropped; a 200 dpi page is not stored, and the session's end says why
        await QueuedAsync(c, () => UploadAsync(c, module, 9999, ScanStation.Blank("2000000000015")),
            () => UploadAsync(c, module, id, ScanStation.Blank("2000000000015", dpi: 200)));
        // The page sent to session 9999 gives this session nothing, so its close reports only the
        // 200 dpi page.
        var closed = await CloseAsync(c, id);

        Assert.Equal(System.Net.HttpStatusCode.BadRequest, unknownRoom.StatusCode);
        Assert.Contains("saving the entity changes", await unknownRoom.Content.ReadAsStringAsync());
        Assert.False(closed.Success);
        // The error returned by the close must contain this word, which explains why the page was
        // not kept.
        Assert.Contains("разрешение", closed.Error);
        // After the failed close, no session is listed for the room, while in the first test a
        // successful close leaves exactly one.
        Assert.Empty((await c.GetFromJsonAsync<List<ScanSession>>($"/api/ScanProcess/getScanSessions?scanAuditoriumExamId={room}"))!);
    }
}
