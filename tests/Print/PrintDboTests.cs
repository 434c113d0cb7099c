using Kim.Common.Infrastructure.Dbo2;
using Kim.Common.Infrastructure.Enums.Common;
using Kim.ProtocolEntities.Acts;
using Kim.Serializer.Serializer;
using PrintDbo.Application.Contracts.Enums;
using PrintDbo.Application.Contracts.Models;
using PrintDbo.Application.Contracts.Services;
using Microsoft.Extensions.Options;
using ApplicationOptions = Shared.Application.Contracts.Models.ApplicationOptions;
using PrintRegisterArgument = Shared.Application.Contracts.Models.PrintRegisterArgument;
using Shared.Application.Contracts.Services;
using Tests.ExamManagement;

namespace Tests.Print;

/// <summary>
/// PrintDboApi's jobs (its controllers hand each call to these services): the DBO2 key, the blanks
/// as PDF and on the printer, their confirmation, the act and the test blank.
/// </summary>
[Collection("cups")]
public sealed class PrintDboTests : IDisposable
{
    private readonly PrintStation _station = new();

    public void Dispose() => _station.Dispose();

    private static string Ean(string twelve) =>
        twelve + (10 - twelve.Select((c, i) => (c - '0') * (i % 2 == 0 ? 1 : 3)).Sum() % 10) % 10;

    /// <summary>A key file for this station: three standard and two China blank numbers.</summary>
    private async Task<string> WriteKeyAsync(int region = ExamStation.Region, int station = ExamStation.Station,
        string hash = ExamStation.ComputerHash)
    {
        var key = new Dbo2KeyDto { RegionCode = region, StationCode = station, ComputerUniqueHash = hash, IsStandartWaveType = true };
        for (var i = 1; i <= 5; i++)
            key.Dbo2NumbersDto.Add(new Dbo2NumbersDto { BlankKind = i <= 3 ? BlankKind.Default : BlankKind.China, Number = Ean($"25000000000{i}") });
        var file = Path.Combine(_station.Exam.Dir, $"key_{region}_{station}_{hash}.dbo2");
        await using var fs = File.Create(file);
        await _station.Get<IBSerializer>().SerializeAsync(key, fs);
        return file;
    }

    [Fact]
    public async Task Key_UploadsCountsAndCleans()
    {
        var keys = _station.Get<IDbo2KeyService>();

        var result = await keys.UploadAsync(await WriteKeyAsync());

        Assert.True(result.Success, result.Reason);
        Assert.Equal((3, 3, 2, 2), (result.Key.AllocatedCount, result.Key.AvailableCount, result.Key.ChinaAllocatedCount, result.Key.ChinaAvailableCount));
        Assert.Equal(result.FileName, (await keys.GetKeyAsync()).FileName);
        await keys.CleanAsync();
        Assert.Null(await keys.GetKeyAsync());
    }

    [Fact]
    public async Task Key_OfAnotherStationOrFormat_IsRefused()
    {
        var keys = _station.Get<IDbo2KeyService>();
        var garbage = Path.Combine(_station.Exam.Dir, "garbage.dbo2");
        await File.WriteAllTextAsync(garbage, "not a key");

        Assert.Equal("Код ошибки 101. Ошибка загрузки ключа для ДБО№2. Неправильный формат ключа", (await keys.UploadAsync(garbage)).Reason);
        Assert.StartsWith("Код ошибки 104.", (await keys.UploadAsync(await WriteKeyAsync(region: 1))).Reason);
        Assert.StartsWith("Код ошибки 105.", (await keys.UploadAsync(await WriteKeyAsync(station: 1))).Reason);
        Assert.StartsWith("Код ошибки 106.", (await keys.UploadAsync(await WriteKeyAsync(hash: "other"))).Reason);
        Assert.Null(await keys.GetKeyAsync());
    }

    [Fact]
    public async Task Pdf_ReservesNumbers_UntilTheRequestIsConfirmed()
    {
        var print = _station.Get<IPrintService>();
        Assert.Equal("Необходимо загрузить ключ для ДБО №2",
            (await Assert.ThrowsAsync<InvalidOperationException>(() => print.GeneratePdfAsync(new PrintRequest { Count = 1 }))).Message);
        await _station.Get<IDbo2KeyService>().UploadAsync(await WriteKeyAsync());

        var pdf = await print.GeneratePdfAsync(new PrintRequest { Count = 2, IsChina = true });

        Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
        var request = Assert.Single(await print.GetPrintRequestsAsync());
        Assert.Equal([Ean("250000000004"), Ean("250000000005")], request.Numbers);
        Assert.Equal(("Китайский язык", "Не подтверждено", true), (request.Type, request.Status, request.CanConfirm));
        Assert.Equal(0, (await _station.Get<IDbo2KeyService>().GetKeyAsync()).ChinaAvailableCount);
        Assert.Equal("Необходимо подтвердить все ранее отправленные на печать ДБО №2",
            (await Assert.ThrowsAsync<InvalidOperationException>(() => print.GeneratePdfAsync(new PrintRequest { Count = 1 }))).Message);

        var confirmed = await print.ConfirmPrintRequestAsync(request.Id, PrintStatus.Success);

        Assert.Equal(("Успешно напечатано", false), (confirmed.Status, confirmed.CanConfirm));
        Assert.Equal("Нельзя изменить статус задания.",
            (await Assert.ThrowsAsync<InvalidOperationException>(() => print.ConfirmPrintRequestAsync(request.Id, PrintStatus.Failed))).Message);
        await Assert.ThrowsAsync<InvalidOperationException>(() => print.ConfirmPrintRequestAsync(request.Id + 1, PrintStatus.Success));
        Assert.Equal("В загруженном ключе для ДБО №2 недостаточно номеров ДБО №2 для печати",
            (await Assert.ThrowsAsync<InvalidOperationException>(() => print.GeneratePdfAsync(new PrintRequest { Count = 4 }))).Message);
    }

    [Fact]
    public async Task Print_SendsTheBlanksToTheCupsQueue_AndRegistersTheirNumbers()
    {
        var print = _station.Get<IPrintService>();
        await _station.Get<IDbo2KeyService>().UploadAsync(await WriteKeyAsync());
        Assert.Equal("Принтер не настроен.",
            (await Assert.ThrowsAsync<InvalidOperationException>(() => print.PrintAsync(new PrintRequest { Count = 1 }))).Message);
        await _station.SavePrinterAsync();

        Dbo2PrintRequest request = null;
        var printed = await PrintStation.PrintedAsync(async () => request = await print.PrintAsync(new PrintRequest { Count = 1 }));

        Assert.Contains("%PDF", System.Text.Encoding.ASCII.GetString(printed));
        Assert.Equal([Ean("250000000001")], request.Numbers);
        var register = await _station.Get<IPrintRegisterService>().ReadDbo2NumberList(new PrintRegisterArgument
        {
            IsStandardWaveType = true, Options = _station.Get<IOptions<ApplicationOptions>>().Value
        });
        Assert.Contains(Ean("250000000001"), register);
        Assert.Equal(2, (await _station.Get<IDbo2KeyService>().GetKeyAsync()).AvailableCount);
    }

    [Fact]
    public async Task Act_IsSavedForTheStation()
    {
        var dir = Path.Combine(_station.Exam.Dir, "export");

        await _station.Get<IReportService>().SaveActAsync(dir);

        var file = Assert.Single(Directory.GetFiles(dir, "ACT_DBO2_*.dat", SearchOption.AllDirectories));
        await using var fs = File.OpenRead(file);
        var act = await _station.Get<IBSerializer>().DeserializeAsync<ActStationClientReport>(fs);
        Assert.Equal((ExamStation.Region, ExamStation.Station, ExamStation.ComputerHash), (act.RegionCode, act.StationCode, act.ComputerUniqueHash));
    }

    [Fact]
    public async Task TestBlank_IsBuiltAndPrinted()
    {
        var test = _station.Get<ITestPrintService>();

        var pdf = await test.GeneratePdfAsync(new PrintRequest { IsChina = true });

        Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
        Assert.Equal("Принтер не настроен.",
            (await Assert.ThrowsAsync<InvalidOperationException>(() => test.PrintAsync(new PrintRequest()))).Message);
        await _station.SavePrinterAsync();
        Assert.NotEmpty(await PrintStation.PrintedAsync(() => test.PrintAsync(new PrintRequest())));
    }
}
