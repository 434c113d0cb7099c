extern alias ScanApi;
using Kim.Common.Infrastructure.Enums;
using Kim.Extension;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Tests.ExamManagement;
using ScanProcessController = ScanApi::ScanApi.Controllers.ScanProcessController;
using ActivationCodeController = ScanApi::ScanApi.Controllers.ActivationCodeController;

namespace Tests.Scan;

/// <summary>ScanApi's scan sessions, image processing through the queue and activation code.</summary>
[Collection("scan")]
public class ScanProcessTests
{
    private static async Task WaitAsync(Func<Task<bool>> done)
    {
        for (var i = 0; i < 300 && !await done(); i++)
            await Task.Delay(100);
        Assert.True(await done());
    }

    [Fact]
    public async Task ScanSession_IsCreatedListedAndClosed()
    {
        using var station = new ScanStation();
        var controller = ActivatorUtilities.CreateInstance<ScanProcessController>(station.Exam.Root.CreateScope().ServiceProvider);

        var id = (int)Assert.IsType<OkObjectResult>(await controller.CreateScanSession(
            new Scanner { Name = "test:0", Vendor = "Noname", Model = "frontend-tester" }, station.RoomId)).Value!;
        await station.Get<IScanProcessService>().ProcessImageAsync("scan1.png", ScanStation.Blank("2000000000015"), station.ModuleId, id);
        var closed = await controller.CloseScanSession(id);

        Assert.True(closed.Success, closed.Error);
        var session = Assert.Single(await controller.GetScanSessions(station.RoomId));
        Assert.Equal(ScanStation.Room, session.AuditoriumCode);
        Assert.Equal("test:0", session.ScannerName);
        Assert.NotNull(session.EndDateTime);
        Assert.Equal("2000000000015", Assert.Single(session.Images).Ean13);
    }

    [Fact]
    public async Task UploadedImageAndServerFile_AreProcessedThroughTheQueue_AndReRecognised()
    {
        using var station = new ScanStation();
        await station.StartHostedAsync();
        var controller = ActivatorUtilities.CreateInstance<ScanProcessController>(station.Exam.Root.CreateScope().ServiceProvider);
        var scans = station.Get<global::Scan.Domain.Shared.Contracts.IScanService>();
        var id = await station.SessionAsync();
        var blank = ScanStation.Blank("2000000000015");
        Directory.CreateDirectory(station.Exam.Dir);
        var file = Path.Combine(station.Exam.Dir, "scan2.png");
        await File.WriteAllBytesAsync(file, ScanStation.Blank(null));

        Assert.IsType<OkResult>(await controller.InitRecognitionModule());
        Assert.False(controller.IsEmptyQueue());
        Assert.IsType<OkResult>(await controller.ProcessImage(new FormFile(new MemoryStream(blank), 0, blank.Length, "input", "scan1.png"), station.ModuleId, id));
        Assert.IsType<OkResult>(controller.ProcessImage(new ProcessImageInput { FileName = file, ExamModuleId = station.ModuleId, ScanSessionId = id }));
        await WaitAsync(async () => (await scans.GetDomainScansAsync(station.RoomId)).Count == 2);
        await WaitAsync(() => Task.FromResult(controller.IsEmptyQueue()));

        var saved = (await scans.GetDomainScansAsync(station.RoomId)).OrderBy(s => s.Order).ToList();
        Assert.Equal([BlankBarcodeType.Registration, BlankBarcodeType.Unknown], saved.Select(s => s.BlankType));
        Assert.Equal("2000000000015", saved[0].Ean13);
        Assert.False(File.Exists(file));
        // the page without codes gets its blank number by hand and is recognised with that blank's template
        await station.Get<IScanService>().SetBlankNumberAsync(saved[1].Id, "2200000000019");
        Assert.IsType<OkResult>(await controller.ReRecognizeImage(saved[1].Id));
        var again = (await scans.GetDomainScansAsync(station.RoomId)).Single(s => s.Id == saved[1].Id);
        Assert.Equal(BlankBarcodeType.Work, again.BlankType);
        Assert.Contains("EgeBlank1", again.ScanFile.RecognitionJson);
        Assert.True(again.BadFormatType.HasFlag(BadFormatType.NotRecognized));
    }

    [Fact]
    public async Task ImagesThatCannotBeTakenAndUnknownSessions_AreReported()
    {
        using var station = new ScanStation();
        var process = station.Get<IScanProcessService>();
        var scans = station.Get<IScanService>();
        var id = await station.SessionAsync();

        // a 200 dpi scan is not stored, and the session's end says why
        await process.ProcessImageAsync("low.png", ScanStation.Blank("2000000000015", dpi: 200), station.ModuleId, id);
        var closed = await process.CloseScanSessionAsync(id);
        await Assert.ThrowsAsync<InvalidOperationException>(() =>
            process.ProcessImageAsync("scan.png", ScanStation.Blank("2000000000015"), station.ModuleId, 9999));

        Assert.False(closed.Success);
        Assert.Contains(BadFormatType.BadResolution.GetDescription(), closed.Error);
        Assert.Empty(await scans.GetScansAsync(station.RoomId));
        Assert.False(await scans.IsValidEan13Async("2000000000016"));
        Assert.False(await scans.IsValidBlankBarcodeTypeAsync("2100000000012"));
        Assert.True(await scans.IsValidBlankBarcodeTypeAsync("2000000000015"));
    }

    [Fact]
    public async Task GridTemplateAndHelp_AreTheBlanksAndTheRoomsResources()
    {
        using var station = new ScanStation();
        var id = await station.SessionAsync();
        await station.Get<IScanProcessService>().ProcessImageAsync("page.png", ScanStation.Blank(null), station.ModuleId, id);
        var scan = Assert.Single(await station.Get<IScanService>().GetScansAsync(station.RoomId));
        var grids = station.Get<IGridTemplateService>();

        Assert.Null(await grids.GetGridTemplateAsync(scan.Id));
        await station.Get<IScanService>().SetBlankNumberAsync(scan.Id, "2200000000019");
        var grid = await grids.GetGridTemplateAsync(scan.Id);

        Assert.Equal("image/png", grid!.ContentType);
        Assert.True(grid.Data.AsSpan(1, 3).SequenceEqual("PNG"u8));
        Assert.StartsWith(@"{\rtf1", await station.Get<IHelpService>().GetHelpAsync(station.RoomId));
    }

    [Fact]
    public async Task ActivationCode_IsTheExamAndStationCodeOfTheRoom()
    {
        using var station = new ScanStation();
        var controller = ActivatorUtilities.CreateInstance<ActivationCodeController>(station.Exam.Root.CreateScope().ServiceProvider);
        // exam date and subject, against room 0101 (its blank padded with 7) and station 1234
        var code = (int.Parse($"{ExamStation.ExamDate:yyMMdd}01") ^ 71011234).ToString();

        Assert.True(await controller.Verify(station.ModuleId, station.RoomId, code));
        Assert.False(await controller.Verify(station.ModuleId, station.RoomId, "1" + code));
    }
}
