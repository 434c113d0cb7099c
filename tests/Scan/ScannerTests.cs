extern alias ScanApi;
using System.Collections.Concurrent;
using Infrastructure.Scanning.Sane;
using Infrastructure.Scanning.Sane.Hubs;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using ScannerController = ScanApi::ScanApi.Controllers.ScannerController;

namespace Tests.Scan;

/// <summary>
/// ScanApi's scanner start: scanimage with SANE's test backend as the device (its feeder holds ten
/// pages), and the messages of ScanApi's hub, mapped by MapScanningInfrastructure, to a client.
/// </summary>
[Collection("scan")]
public class ScannerTests
{
    [Fact]
    public async Task Start_ScansTheFeederAndReportsOnTheHub_AndAWrongDeviceReportsAnError()
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        builder.Services.AddSignalR();
        await using var web = builder.Build();
        web.MapScanningInfrastructure();
        await web.StartAsync();
        using var station = new ScanStation(s => s.AddScanningInfrastructure()
            .AddSingleton(web.Services.GetRequiredService<IHubContext<ScanHub>>()));
        await station.StartHostedAsync();
        var messages = new BlockingCollection<string>();
        await using var client = new HubConnectionBuilder()
            .WithUrl(web.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First() + "/scanHub").Build();
        foreach (var name in new[] { "scanCompleted", "processingCompleted" })
            client.On<int>(name, id => messages.Add($"{name} {id}"));
        foreach (var name in new[] { "scanError", "processingError" })
            client.On<int, string>(name, (id, _) => messages.Add($"{name} {id}"));
        await client.StartAsync();
        var controller = ActivatorUtilities.CreateInstance<ScannerController>(station.Exam.Root.CreateScope().ServiceProvider);
        var id = await station.SessionAsync();
        var scanner = new Scanner { Name = "test:0", Vendor = "Noname", Model = "frontend-tester" };

        Assert.IsType<OkResult>(await controller.Start(new StartScanRequest { ExamModuleId = station.ModuleId, ScanSessionId = id, Scanner = scanner }));
        Assert.True(messages.TryTake(out var scanned, 60000));
        Assert.True(messages.TryTake(out var processed, 60000));
        Assert.IsType<OkResult>(await controller.Start(new StartScanRequest { ExamModuleId = station.ModuleId, ScanSessionId = id, Scanner = new Scanner { Name = "test:9" } }));
        Assert.True(messages.TryTake(out var error, 60000));

        Assert.Equal(($"scanCompleted {id}", $"processingCompleted {id}", $"scanError {id}"), (scanned, processed, error));
        // the test device's pages are 50 dpi, so none is kept and the session's end says so
        var closed = await station.Get<IScanProcessService>().CloseScanSessionAsync(id);
        Assert.False(closed.Success);
        Assert.Contains("разрешение", closed.Error);
    }
}
