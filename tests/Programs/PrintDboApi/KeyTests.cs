/*
 * Tests PrintDboApi's DBO2 key endpoints. A key file written for the saved station is uploaded,
 * reported with its counts and removed. Garbage files and keys for another region, station or
 * computer hash are refused. UploadAsync and AssertRefusedAsync are shared with the print tests,
 * which need a loaded key and check refusals the same way.
 */
extern alias PrintDboApi;
using System.Net;
using System.Net.Http.Json;
using PrintDbo.Application.Contracts.Models;
using static Tests.Print.PrintStation;

namespace Tests.Programs.PrintDboApi;

/// <summary>PrintDboApi's DBO2 key: uploaded from a file, counted, cleaned; keys of another station refused.</summary>
public class KeyTests
{
    /// <summary>
    /// Posts the key file's path as a query parameter, not its content, and returns the JSON
    /// result. The status code is not checked, so a refusal shows only in Success and Reason.
    /// </summary>
    internal static async Task<UploadKeyResult> UploadAsync(HttpClient c, string file) => await (await c.PostAsync(
        $"/api/PrintDboKey/upload?keyFileName={Uri.EscapeDataString(file)}", null)).Content.ReadFromJsonAsync<UploadKeyResult>();

    /// <summary>
    /// Awaits the call and requires a 400 status together with a body that equals the given text
    /// exactly.
    /// </summary>
    internal static async Task AssertRefusedAsync(Task<HttpResponseMessage> call, string message)
    {
        var response = await call;
        Assert.Equal((HttpStatusCode.BadRequest, message), (response.StatusCode, await response.Content.ReadAsStringAsync()));
    }

    [Fact]
    public async Task Key_IsUploadedCountedAndCleaned()
    {
        using var host = new ProgramHost<PrintDboApi::Program>();
        await host.Exam.SaveStationAsync();
        var c = host.Client;
        // The host runs in Development, where the Swagger document is served and must list the key
        // endpoint.
        Assert.Contains("/api/PrintDboKey/get", await c.GetStringAsync("/swagger/v1/swagger.json"));
        var file = await WriteDbo2KeyAsync(host.Exam);

        var result = await UploadAsync(c, file);

        Assert.True(result.Success, result.Reason);
        var key = await c.GetFromJsonAsync<Dbo2Key>("/api/PrintDboKey/get");
        // The written key holds three ordinary and two Chinese numbers, all still available right
        // after upload.
        Assert.Equal((Path.GetFileName(file), 3, 3, 2, 2), (key!.FileName, key.AllocatedCount, key.AvailableCount, key.ChinaAllocatedCount, key.ChinaAvailableCount));
        (await c.DeleteAsync("/api/PrintDboKey/clean")).EnsureSuccessStatusCode();
        Assert.Equal(HttpStatusCode.NoContent, (await c.GetAsync("/api/PrintDboKey/get")).StatusCode);
    }

    [Fact]
    public async Task Key_OfAnotherStationOrFormat_IsRefused()
    {
        using var host = new ProgramHost<PrintDboApi::Program>();
        await host.Exam.SaveStationAsync();
        var garbage = Path.Combine(host.Exam.Dir, "garbage.dbo2");
        await File.WriteAllTextAsync(garbage, "not a key");
        async Task<string> Reason(string file) => (await UploadAsync(host.Client, file)).Reason;

        Assert.Equal("Код ошибки 101. Ошибка загрузки ключа для ДБО№2. Неправильный формат ключа", await Reason(garbage));
        // Each mismatch has its own code: 104 for region, 105 for station, 106 for the computer
        // hash.
        Assert.StartsWith("Код ошибки 104.", await Reason(await WriteDbo2KeyAsync(host.Exam, region: 1)));
        Assert.StartsWith("Код ошибки 105.", await Reason(await WriteDbo2KeyAsync(host.Exam, station: 1)));
        Assert.StartsWith("Код ошибки 106.", await Reason(await WriteDbo2KeyAsync(host.Exam, hash: "other")));
        // After only refused uploads, no key is stored.
        Assert.Equal(HttpStatusCode.NoContent, (await host.Client.GetAsync("/api/PrintDboKey/get")).StatusCode);
    }
}
