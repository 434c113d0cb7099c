extern alias ScanApi;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Shared.Application.Contracts.Enums;
using Tests.Print;
using ScanReportsController = ScanApi::ScanApi.Controllers.ScanReportsController;

namespace Tests.Scan;

/// <summary>ScanApi's protocols, act, journal and notification report: saved, and printed on CUPS.</summary>
[Collection("cups")]
public class ScanReportTests
{
    /// <summary>The test scan of the module, done and confirmed, and a scan of its auditorium.</summary>
    private static async Task<ScanReportsController> ScannedAsync(ScanStation station)
    {
        var testRoom = await station.Get<IScanAuditoriumService>().CreateTestAuditoriumAsync(station.ModuleId);
        foreach (var room in new[] { testRoom, station.RoomId })
        {
            var id = await station.SessionAsync(room);
            await station.Get<IScanProcessService>().ProcessImageAsync("scan.png", ScanStation.Blank("2000000000015"), station.ModuleId, id);
            await station.Get<IScanProcessService>().CloseScanSessionAsync(id);
        }
        await station.Get<ITestScanService>().SetTestScanState(testRoom, true);
        await station.Get<IStatisticService>().CalcAsync(station.RoomId);
        return ActivatorUtilities.CreateInstance<ScanReportsController>(station.Exam.Root.CreateScope().ServiceProvider);
    }

    private static void Ok(IActionResult result) => Assert.True(result is OkResult, (result as ObjectResult)?.Value?.ToString());

    [Fact]
    public async Task Reports_AreSavedAfterTheTestScan()
    {
        using var station = new ScanStation();
        var path = Path.Combine(station.Exam.Dir, "reports");
        var early = ActivatorUtilities.CreateInstance<ScanReportsController>(station.Exam.Root.CreateScope().ServiceProvider);
        Assert.Equal("Не выполено тестовое сканирование.", Assert.IsType<BadRequestObjectResult>(await early.SaveProtocol0102(station.ModuleId, path)).Value);
        var controller = await ScannedAsync(station);
        await station.Get<IFinishExamService>().RegisterExamProtocolAsync(station.ModuleId, EndExamReason.Standard, ModuleType.Staff);
        var notifications = new List<NotificationList> { new() { AuditoriumCode = ScanStation.Room, ScanAuditoriumExamId = station.RoomId,
            Items = [new NotificationItem { Message = "Код 13. Обнаружены некачественные изображения: 1шт." }] } };

        foreach (var saved in new[]
                 {
                     await controller.SaveProtocol0102(station.ModuleId, path), await controller.SaveTechReadyAct(station.ModuleId, path),
                     await controller.SaveProtocol15(station.ModuleId, EndExamReason.Success, path),
                     await controller.SaveProtocol1501(station.ModuleId, EndExamReason.Technical, path),
                     await controller.SaveJournal(station.ModuleId, path),
                     await controller.SaveNotificationReport(station.ModuleId, notifications, path)
                 })
            Ok(saved);

        var files = Directory.GetFiles(path, "*", SearchOption.AllDirectories).Select(Path.GetFileName).ToList();
        // the protocols 15 and 15-01 share one name: the later one stands for how the scanning ended
        Assert.Equal(5, files.Count);
        Assert.Contains(files, f => f!.StartsWith("PROTOCOL_SCAN_GIA11_") && f.EndsWith(".pdf"));
        Assert.Contains(files, f => f!.StartsWith("PROTOCOL_SCAN_END_GIA11_") && f.EndsWith($"_{ScanStation.Room:0000}_001.pdf"));
        Assert.Contains(files, f => f!.StartsWith("IncorrectData_GIA11_"));
        Assert.Contains(files, f => f!.StartsWith("GIA11_ACTSCANNERREPORT_"));
        Assert.Contains(files, f => f!.StartsWith("GIA11_PROTOCOLSCANNERREPORT_"));
        Assert.All(Directory.GetFiles(path, "*.pdf", SearchOption.AllDirectories), f => Assert.StartsWith("%PDF", File.ReadAllText(f)[..4]));
    }

    [Fact]
    public async Task Reports_ArePrintedOnTheStationsPrinter()
    {
        using var station = new ScanStation();
        var controller = await ScannedAsync(station);
        Assert.False(await controller.CanPrint());
        Assert.Equal("Принтер не настроен", Assert.IsType<BadRequestObjectResult>(await controller.PrintProtocol15(station.ModuleId)).Value);
        await station.Get<IEquipmentService>().SaveEquipmentAsync(new Equipment
            { EquipmentType = EquipmentType.Printer, Name = PrintStation.Printer, SysName = "", ChangeDate = DateTime.Now });

        Assert.True(await controller.CanPrint());
        foreach (var print in new Func<Task<IActionResult>>[]
                 {
                     () => controller.PrintProtocol0102(station.ModuleId), () => controller.PrintProtocol(station.ModuleId, EndExamReason.Success),
                     () => controller.PrintProtocol15(station.ModuleId), () => controller.PrintProtocol1501(station.ModuleId, EndExamReason.Technical)
                 })
            Assert.NotEmpty(await PrintStation.PrintedAsync(async () => Ok(await print())));
    }
}
