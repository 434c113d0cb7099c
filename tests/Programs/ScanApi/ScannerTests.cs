using System.Collections.Concurrent;
using System.Net.Http.Json;
using Microsoft.AspNetCore.SignalR.Client;
using Scan.Application.Contracts.Models;
using static Tests.Programs.ScanApi.ScanProcessTests;

namespace Tests.Programs.ScanApi;

/// <summary>
/// ScanApi's scanner start: scanimage with SANE's test backend as the device (its feeder holds ten
/// 50 dpi pages), and the messages of the program's /scanHub to a SignalR client.
/// </summary>
public class ScannerTests
{
    [Fact]
    public async Task Start_ScansTheFeederAndReportsOnTheHub_AndAWrongDeviceReportsAnError()
    {
        var (host, module, room) = await StartAsync(new() { ["Urls"] = "http://127.0.0.1:0" });
        using var _ = host;
        var c = host.Client;
        var messages = new BlockingCollection<string>();
        await using var hub = new HubConnectionBuilder().WithUrl(new Uri(c.BaseAddress!, "/scanHub")).Build();
        foreach (var name in new[] { "scanCompleted", "processingCompleted" })
            hub.On<int>(name, id => messages.Add($"{name} {id}"));
        foreach (var name in new[] { "scanError", "processingError" })
            hub.On<int, string>(name, (id, _) => messages.Add($"{name} {id}"));
        await hub.StartAsync();
        var id = await (await SessionAsync(c, room)).Content.ReadFromJsonAsync<int>();
        Task<HttpResponseMessage> Start(Scanner scanner) =>
            c.PostAsJsonAsync("/api/Scanner/start", new StartScanRequest { ExamModuleId = module, ScanSessionId = id, Scanner = scanner });

        (await Start(TestScanner)).EnsureSuccessStatusCode();
        Assert.True(messages.TryTake(out var scanned, 60000));
        Assert.True(messages.TryTake(out var processed, 60000));
        (await Start(new Scanner { Name = "test:9" })).EnsureSuccessStatusCode();
        Assert.True(messages.TryTake(out var error, 60000));
        var closed = await CloseAsync(c, id);

        Assert.Equal(($"scanCompleted {id}", $"processingCompleted {id}", $"scanError {id}"), (scanned, processed, error));
        // no page of the test device is kept, and the session's end says why
        Assert.False(closed.Success);
        Assert.Contains("разрешение", closed.Error);
    }
}
