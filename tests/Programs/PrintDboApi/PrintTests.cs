/*
 * Tests PrintDboApi's blank printing after a key is uploaded. Building a PDF takes numbers from
 * the key and opens a print request, which must be confirmed before any further blanks. Printing
 * sends the PDF to the CUPS queue and records the number in the machine-id service's print
 * register. The codes drawn on a blank are read back by the scan side's barcode reader from a 300
 * dpi render. Refusals are checked with KeyTests.AssertRefusedAsync.
 */
extern alias PrintDboApi;
using System.Diagnostics;
using System.Net.Http.Json;
using System.Text;
using Microsoft.Extensions.Options;
using PrintDbo.Application.Contracts.Models;
using Scan.Domain.Shared.Contracts.BarcodeReader;
using Scan.Domain.Shared.Enums;
using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;
using static Tests.Print.PrintStation;
using static Tests.Programs.PrintDboApi.KeyTests;

namespace Tests.Programs.PrintDboApi;

/// <summary>PrintDboApi's blanks: as PDF and on the CUPS queue (their numbers in the print register), their print requests and confirmation.</summary>
public class PrintTests
{
    [Fact]
    public async Task Pdf_ReservesNumbers_UntilTheRequestIsConfirmed()
    {
        using var host = new ProgramHost<PrintDboApi::Program>();
        await host.Exam.SaveStationAsync();
        var c = host.Client;
        Task<HttpResponseMessage> Pdf(int count, bool china = false) => c.PostAsJsonAsync("/api/PrintDbo/get", new PrintRequest { Count = count, IsChina = china });
        Task<HttpResponseMessage> Confirm(int id, string status) => c.PostAsync($"/api/PrintDbo/confirm?id={id}&status={status}", null);
        // Without a key, no blank can be built.
        await AssertRefusedAsync(Pdf(1), "Необходимо загрузить ключ для ДБО №2");
        await UploadAsync(c, await WriteDbo2KeyAsync(host.Exam));

        // Two Chinese blanks use both Chinese numbers of the key, as the ChinaAvailableCount of 0
        // below confirms.
        var pdf = await Pdf(2, true);

        Assert.Equal(("application/pdf", "dbo2_test.pdf"), (pdf.Content.Headers.ContentType!.MediaType, pdf.Content.Headers.ContentDisposition!.FileName));
        Assert.StartsWith("%PDF", await pdf.Content.ReadAsStringAsync());
        var request = Assert.Single((await c.GetFromJsonAsync<List<Dbo2PrintRequest>>("/api/PrintDbo/getPrintRequests"))!);
        // The Chinese blanks get the numbers ending in 4 and 5. The single ordinary blank in the
        // code test below gets the one ending in 1.
        Assert.Equal([Ean("250000000004"), Ean("250000000005")], request.Numbers);
        Assert.Equal(("Китайский язык", "Не подтверждено", true), (request.Type, request.Status, request.CanConfirm));
        Assert.Equal(0, (await c.GetFromJsonAsync<Dbo2Key>("/api/PrintDboKey/get"))!.ChinaAvailableCount);
        // While this request is unconfirmed, even an ordinary blank is refused.
        await AssertRefusedAsync(Pdf(1), "Необходимо подтвердить все ранее отправленные на печать ДБО №2");

        (await Confirm(request.Id, "Success")).EnsureSuccessStatusCode();

        var confirmed = Assert.Single((await c.GetFromJsonAsync<List<Dbo2PrintRequest>>("/api/PrintDbo/getPrintRequests"))!);
        Assert.Equal(("Успешно напечатано", false), (confirmed.Status, confirmed.CanConfirm));
        // A confirmed status is final, so a second confirmation is refused. An unknown id is named
        // in its own refusal.
        await AssertRefusedAsync(Confirm(request.Id, "Failed"), "Нельзя изменить статус задания.");
        await AssertRefusedAsync(Confirm(request.Id + 1, "Success"), $"Не найдено задание по Id {request.Id + 1}.");
        // Four ordinary blanks exceed the three the key holds. This refusal is reached only
        // because the confirmation has cleared the earlier one.
        await AssertRefusedAsync(Pdf(4), "В загруженном ключе для ДБО №2 недостаточно номеров ДБО №2 для печати");
    }

    [Fact]
    public async Task Print_SendsTheBlanksToTheCupsQueue()
    {
        using var host = new ProgramHost<PrintDboApi::Program>();
        await host.Exam.SaveStationAsync();
        var c = host.Client;
        // the machine-id service's print register lives as long as the test run: numbers of their own
        var series = Random.Shared.NextInt64(10_000_000_000, 100_000_000_000).ToString();
        await UploadAsync(c, await WriteDbo2KeyAsync(host.Exam, series));
        var print = () => c.PostAsJsonAsync("/api/PrintDbo/print", new PrintRequest { Count = 1 });
        await AssertRefusedAsync(print(), "Принтер не настроен.");
        await SavePrinterAsync(host.Exam);

        // response is assigned inside the lambda so the request can still be read after
        // PrintedAsync has returned the queued bytes.
        HttpResponseMessage response = null;
        var printed = await PrintedAsync(async () => response = await print());

        Assert.Contains("%PDF", Encoding.ASCII.GetString(printed));
        // The first number of the new series is the series with 1 appended. After one blank is
        // printed, two of the three remain available.
        Assert.Equal([Ean(series + "1")], (await response.Content.ReadFromJsonAsync<Dbo2PrintRequest>())!.Numbers);
        Assert.Equal(2, (await c.GetFromJsonAsync<Dbo2Key>("/api/PrintDboKey/get"))!.AvailableCount);
        // The number is also in the print register, read for the standard wave with the program's
        // own application options.
        Assert.Contains(Ean(series + "1"), await host.Exam.Get<IPrintRegisterService>().ReadDbo2NumberList(
            new() { IsStandardWaveType = true, Options = host.Exam.Get<IOptions<ApplicationOptions>>().Value }));
    }

    [Fact]
    public async Task Pdf_CodesAreReadBackByTheScanSidesReaders()
    {
        using var host = new ProgramHost<PrintDboApi::Program>();
        await host.Exam.SaveStationAsync();
        await UploadAsync(host.Client, await WriteDbo2KeyAsync(host.Exam));
        var pdf = Path.Combine(host.Exam.Dir, "dbo2.pdf");
        await System.IO.File.WriteAllBytesAsync(pdf, await (await host.Client.PostAsJsonAsync("/api/PrintDbo/get", new PrintRequest { Count = 1 })).Content.ReadAsByteArrayAsync());
        // pdftoppm renders the PDF at 300 dpi, and -singlefile makes it write one PNG named pdf +
        // ".png" with no page suffix. The tool must be on the PATH.
        using (var pdftoppm = Process.Start("pdftoppm", ["-r", "300", "-png", "-singlefile", pdf, pdf])) await pdftoppm!.WaitForExitAsync();

        var codes = await host.Exam.Get<IBarcodeReaderService>().FindBarcodeAsync(await System.IO.File.ReadAllBytesAsync(pdf + ".png"));

        var number = Ean("250000000001");
        Assert.Contains(codes, b => b.Type == BarcodeType.Ean && b.Value == number);
        // The QR code's value is 83 characters long and starts with the same number the EAN
        // carries.
        Assert.Contains(codes, b => b.Type == BarcodeType.QrCode && b.Value.Length == 83 && b.Value.StartsWith(number));
    }
}
