/*
 * Feeds a page through SANE's pnm backend and listens to ScanApi's SignalR hub. The answer blank
 * is written to /tmp/input.ppm, and the host is started on a real loopback port so that a
 * HubConnection can reach /scanHub. Each hub event is added to one BlockingCollection as "name
 * id". Starting with pnm:0 is expected to give scanCompleted and then processingCompleted,
 * starting with pnm:9 gives scanError, and the single stored scan is then checked against the
 * blank's answers.
 */
using System.Collections.Concurrent;
using System.Net.Http.Json;
using Microsoft.AspNetCore.SignalR.Client;
using OpenCvSharp;
using Scan.Application.Contracts.Models;
using static Tests.Programs.ScanApi.ScanProcessTests;
using DomainScanService = Scan.Domain.Shared.Contracts.IScanService;

namespace Tests.Programs.ScanApi;

/// <summary>
/// ScanApi's scanner start: scanimage with SANE's pnm backend as the device (it hands over the page
/// file /tmp/input.ppm as the scanned page), and the messages of the program's /scanHub to a SignalR client.
/// </summary>
public class ScannerTests
{
    [Fact]
    public async Task Start_ScansTheFedPageAndReportsOnTheHub_AndAWrongDeviceReportsAnError()
    {
        // The blank image is disposed as soon as its encoded bytes are on disk; the file must
        // exist before the scan is started.
        using (var blank = RecognitionTests.AnswerBlank())
            await File.WriteAllBytesAsync("/tmp/input.ppm", blank.ImEncode(".pgm"));
        // Port 0 lets Kestrel pick any free loopback port, and the hub URL below is built from the
        // client's base address.
        var (host, module, room) = await StartAsync(new() { ["Urls"] = "http://127.0.0.1:0" });
        using var _ = host;
        var c = host.Client;
        // Hub handlers add messages from their own threads, while the test thread takes them with
        // a timeout.
        var messages = new BlockingCollection<string>();
        await using var hub = new HubConnectionBuilder().WithUrl(new Uri(c.BaseAddress!, "/scanHub")).Build();
        foreach (var name in new[] { "scanCompleted", "processingCompleted" })
            hub.On<int>(name, id => messages.Add($"{name} {id}"));
        foreach (var name in new[] { "scanError", "processingError" })
            hub.On<int, string>(name, (id, _) => messages.Add($"{name} {id}"));
        // The hub is connected before the session and scans start, so no event is sent before the
        // handlers can receive it.
        await hub.StartAsync();
        var id = await (await SessionAsync(c, room)).Content.ReadFromJsonAsync<int>();
        (await c.GetAsync("/api/ScanProcess/initRecognitionModule")).EnsureSuccessStatusCode();
        Task<HttpResponseMessage> Start(Scanner scanner) =>
            c.PostAsJsonAsync("/api/Scanner/start", new StartScanRequest { ExamModuleId = module, ScanSessionId = id, Scanner = scanner });

        (await Start(TestScanner)).EnsureSuccessStatusCode();
        // Each take waits up to 60000 ms and returns false on timeout; with the default queue,
        // messages come out in arrival order.
        Assert.True(messages.TryTake(out var scanned, 60000));
        Assert.True(messages.TryTake(out var processed, 60000));
        (await Start(new Scanner { Name = "pnm:9" })).EnsureSuccessStatusCode();
        // The wrong device still gets a 200 from start; the failure arrives only as a scanError on
        // the hub.
        Assert.True(messages.TryTake(out var error, 60000));
        var closed = await CloseAsync(c, id);

        // All three messages are compared as one tuple, which checks both the order and that each
        // carries this session's id.
        Assert.Equal(($"scanCompleted {id}", $"processingCompleted {id}", $"scanError {id}"), (scanned, processed, error));
        Assert.True(closed.Success);
        // Only one scan is stored, because the failed pnm:9 start added none; its recognition must
        // match the blank's answers.
        RecognitionTests.AssertAnswers(Assert.Single(await host.Exam.Get<DomainScanService>().GetDomainScansAsync(room)).ScanFile.RecognitionJson);
    }
}
