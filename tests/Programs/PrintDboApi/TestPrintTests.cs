/*
 * Checks PrintDboApi's test blank. It is built as a PDF with no key loaded, and printing it is
 * refused until a printer is saved. Once a printer is saved, the bytes that reach the queue must
 * contain a PDF header.
 */
extern alias PrintDboApi;
using System.Net.Http.Json;
using System.Text;
using PrintDbo.Application.Contracts.Models;
using static Tests.Print.PrintStation;
using static Tests.Programs.PrintDboApi.KeyTests;

namespace Tests.Programs.PrintDboApi;

/// <summary>PrintDboApi's test blank: as PDF and on the CUPS queue.</summary>
public class TestPrintTests
{
    [Fact]
    public async Task TestBlank_IsBuiltAndPrinted()
    {
        using var host = new ProgramHost<PrintDboApi::Program>();
        await host.Exam.SaveStationAsync();
        var c = host.Client;

        var pdf = await c.PostAsJsonAsync("/api/TestDbo2Print/get", new PrintRequest { IsChina = true });

        Assert.StartsWith("%PDF", await pdf.Content.ReadAsStringAsync());
        // The refusal comes while no printer is stored; SavePrinterAsync then supplies one for the
        // second call.
        await AssertRefusedAsync(c.PostAsJsonAsync("/api/TestDbo2Print/print", new PrintRequest()), "Принтер не настроен.");
        await SavePrinterAsync(host.Exam);
        Assert.Contains("%PDF", Encoding.ASCII.GetString(await PrintedAsync(async () =>
            (await c.PostAsJsonAsync("/api/TestDbo2Print/print", new PrintRequest())).EnsureSuccessStatusCode())));
    }
}
