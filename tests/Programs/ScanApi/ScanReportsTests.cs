/*
 * Checks ScanApi's report routes for a module that has been scanned. ScannedAsync drives the scan
 * services in-process so that a test auditorium and the real auditorium each get one processed
 * page, marks the test scan done and computes statistics for the real room. The save test calls
 * every save route with one query that carries a target path, then counts and inspects the files
 * written. The print test needs a printer saved on the station and uses PrintStation to see the
 * jobs. The cups collection keeps these tests from running in parallel with others in that
 * collection.
 */
using System.Net;
using System.Net.Http.Json;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Services;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Shared.Application.Contracts.Enums;
using Tests.ExamManagement;
using Tests.Print;
using Tests.Scan;
using static Tests.Programs.ScanApi.ScanProcessTests;

namespace Tests.Programs.ScanApi;

/// <summary>ScanApi's protocols, act, journal and notification report: saved, and printed on CUPS.</summary>
[Collection("cups")]
public class ScanReportsTests
{
    /// <summary>The test scan of the module, done and confirmed, and a scan of its auditorium.</summary>
    private static async Task ScannedAsync(ExamStation exam, int module, int room)
    {
        // A test auditorium is created for the module, alongside the printed auditorium that
        // StartAsync returned.
        var testRoom = await exam.Get<IScanAuditoriumService>().CreateTestAuditoriumAsync(module);
        var process = exam.Get<IScanProcessService>();
        foreach (var r in new[] { testRoom, room })
        {
            // Session creation, page processing and closing call the service in-process in this
            // order for each room, each with the same coded page.
            var id = await process.CreateScanSessionAsync(TestScanner, r);
            await process.ProcessImageAsync("scan.png", ScanStation.Blank("2000000000015"), module, id);
            await process.CloseScanSessionAsync(id);
        }
        // The test scan is confirmed only after both rooms are scanned; the report routes refuse
        // until this state is set (see the first save).
        await exam.Get<ITestScanService>().SetTestScanState(testRoom, true);
        // Statistics are computed for the real auditorium only, not for the test one.
        await exam.Get<IStatisticService>().CalcAsync(room);
    }

    private static async Task AssertAsync(HttpStatusCode status, string message, Task<HttpResponseMessage> call)
    {
        var response = await call;
        // Status and body are compared as one tuple; when message is null the body is not read, so
        // (OK, null) passes for any body.
        Assert.Equal((status, message), (response.StatusCode, message == null ? null : await response.Content.ReadAsStringAsync()));
    }

    [Fact]
    public async Task Reports_AreSavedAfterTheTestScan()
    {
        var (host, module, room) = await StartAsync();
        using var _ = host;
        var path = Path.Combine(host.Exam.Dir, "reports");
        // The path is escaped because it contains separators that would otherwise break the query
        // string.
        var query = $"?examModuleId={module}&path={Uri.EscapeDataString(path)}";
        // The reason is added after the common query, and it defaults to empty for routes that
        // take no endExamReason.
        Task<HttpResponseMessage> Save(string route, string reason = "") => host.Client.PostAsync($"/api/ScanReports/{route}{query}{reason}", null);
        // Before any test scan the save is refused with a 400 and exactly this text.
        await AssertAsync(HttpStatusCode.BadRequest, "Не выполено тестовое сканирование.", Save("saveProtoco0102"));
        await ScannedAsync(host.Exam, module, room);
        // The exam protocol is registered with the Standard reason before the reports are saved.
        await host.Exam.Get<IFinishExamService>().RegisterExamProtocolAsync(module, EndExamReason.Standard, ModuleType.Staff);
        // One notification list for the scanned auditorium with a single item, which is then
        // posted as the JSON body of saveNotificationReport.
        var notifications = new List<NotificationList> { new() { AuditoriumCode = ExamStation.Auditorium, ScanAuditoriumExamId = room,
            Items = [new NotificationItem { Message = "Код 13. Обнаружены некачественные изображения: 1шт." }] } };

        // Each save route must answer 200, whatever its body; two of them carry an end-of-exam
        // reason in the query.
        foreach (var (route, reason) in new[] { ("saveProtoco0102", ""), ("saveTechReadyAct", ""), ("saveProtocol", "&endExamReason=Success"),
                     ("saveProtocol15", ""), ("saveProtocol1501", "&endExamReason=Technical"), ("saveJournal", "") })
            await AssertAsync(HttpStatusCode.OK, null, Save(route, reason));
        await AssertAsync(HttpStatusCode.OK, null, host.Client.PostAsJsonAsync($"/api/ScanReports/saveNotificationReport{query}", notifications));

        // Files are collected from all subfolders, because the reports are not all written
        // directly into the path.
        var files = Directory.GetFiles(path, "*", SearchOption.AllDirectories).Select(Path.GetFileName).ToList();
        // the protocols 15 and 15-01 share one name: the later one stands for how the scanning ended
        Assert.Equal(5, files.Count);
        Assert.Contains(files, f => f!.StartsWith("PROTOCOL_SCAN_GIA11_") && f.EndsWith(".pdf"));
        // The auditorium is formatted with four digits; for example, 101 gives a name ending in
        // _0101_001.pdf.
        Assert.Contains(files, f => f!.StartsWith("PROTOCOL_SCAN_END_GIA11_") && f.EndsWith($"_{ExamStation.Auditorium:0000}_001.pdf"));
        Assert.Contains(files, f => f!.StartsWith("IncorrectData_GIA11_"));
        Assert.Contains(files, f => f!.StartsWith("GIA11_ACTSCANNERREPORT_"));
        Assert.Contains(files, f => f!.StartsWith("GIA11_PROTOCOLSCANNERREPORT_"));
        // Every PDF written anywhere under the path must begin with the %PDF header.
        Assert.All(Directory.GetFiles(path, "*.pdf", SearchOption.AllDirectories), f => Assert.StartsWith("%PDF", File.ReadAllText(f)[..4]));
    }

    [Fact]
    public async Task Reports_ArePrintedOnTheStationsPrinter()
    {
        var (host, module, room) = await StartAsync();
        using var _ = host;
        var c = host.Client;
        await ScannedAsync(host.Exam, module, room);
        Task<HttpResponseMessage> Print(string route, string reason = "") => c.PostAsync($"/api/ScanReports/{route}?examModuleId={module}{reason}", null);
        // Before a printer is saved on the station, canPrint is false.
        Assert.False(await c.GetFromJsonAsync<bool>("/api/ScanReports/canPrint"));
        // Printing is refused with a 400 and this exact text while no printer is set.
        await AssertAsync(HttpStatusCode.BadRequest, "Принтер не настроен", Print("printProtocol15"));
        await PrintStation.SavePrinterAsync(host.Exam);

        Assert.True(await c.GetFromJsonAsync<bool>("/api/ScanReports/canPrint"));
        // Each print route must return 200 and must produce at least one job, which PrintedAsync
        // collects around the call.
        foreach (var (route, reason) in new[] { ("printProtocol0102", ""), ("printProtocol", "&endExamReason=Success"), ("printProtocol15", ""),
                     ("printProtocol1501", "&endExamReason=Technical") })
            Assert.NotEmpty(await PrintStation.PrintedAsync(() => AssertAsync(HttpStatusCode.OK, null, Print(route, reason))));
    }
}
