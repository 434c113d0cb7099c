using Kim.Common.Infrastructure.Enums;
using Kim.Creator;
using Kim.Creator.ReadWriteCryptoKim;
using Kim.Crypto.Infrastructure;
using Kim.Entities.Entity;
using Kim.Entities.Packages;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Print.Application.Contracts.Enums;
using Print.Application.Contracts.Models;
using Print.Application.Contracts.Services;
using Print.Domain.Shared.Services;
using Tests.ExamManagement;

namespace Tests.Print;

/// <summary>
/// The KIM printing services of the print area: the KIMs of a loaded internet package printed one
/// copy at a time and confirmed, the demo KIM of the test print and the printer's test page.
/// </summary>
[Collection("cups")]
public sealed class KimPrintTests : IDisposable
{
    private const string KimNumber = "0000001";
    private readonly PrintStation _station = new(s =>
    {
        // the readers of decrypted KIMs, as the audio, voice and kege areas register them
        s.TryAddSingleton<IKimCreator, KimCreator>();
        s.TryAddSingleton<ICryptoKimCreator, CryptoKimCreator>();
    });

    public void Dispose() => _station.Dispose();

    /// <summary>The KIM of the package (its pages and blanks taken from the demo material), encrypted for the key.</summary>
    private IEnumerable<(PackageType, Guid, int, List<PackageKim>)> Material(GostCryptoService writer, int keyId)
    {
        var blanks = _station.Get<IDemoBlankTemplateSource>();
        var pages = _station.Get<IDemoKimTemplateSource>();
        var kim = new KimItem
        {
            Kim = pages.GetTemplate(1),
            MetaData = new KimMetaData
            {
                VariantCode = "101", CheckPage = pages.GetCheckTemplate(),
                BlankR = blanks.GetTemplate(1, BlankBarcodeType.Code128), Blank1 = blanks.GetTemplate(1, BlankBarcodeType.Code128A),
                Blank2 = blanks.GetTemplate(1, BlankBarcodeType.Qr), BlankDop = blanks.GetTemplate(1, BlankBarcodeType.Qr2),
                BlankNumbers = [new KimBlankNumbers { KimNumber = KimNumber, BarcodeR = "2001000000012", BarcodeAB = "2101000000019", BarcodeC = "2201000000016", BarcodeC2 = "2301000000013" }],
            },
        };
        var file = new CryptoKimCreator().WriteCryptoKim(new CryptoKim
        {
            KimHeader = { KimNumbers = [new KimNumberItem { Order = 1, KimNumber = KimNumber }] },
            EncryptedKim = writer.Encrypt(new KimCreator().WriteOge20Kim(kim), true, keyId),
        });
        return [(PackageType.Ip, Guid.NewGuid(), 1, [new PackageKim { FileName = "kim_1", Kim = file }])];
    }

    [Fact]
    public async Task Kim_IsPrintedFromTheLoadedPackage_AndConfirmed()
    {
        var moduleId = await _station.Exam.ActivatedModuleAsync(1, Material);
        var print = _station.Get<IPrintKimService>();
        await print.LoadInternetPackageAsync(moduleId);
        Assert.True(print.IsKimLoaded(moduleId));
        Assert.Equal("Неизвестная ошибка",
            (await Assert.ThrowsAsync<InvalidOperationException>(() => print.PrintKimAsync(moduleId, null, null))).Message);
        Assert.True((await print.CreatePrintKimRequestAsync(moduleId, 1)).IsMain);
        Assert.Equal("Есть незавершенная очередь печати.",
            (await Assert.ThrowsAsync<InvalidOperationException>(() => print.CreatePrintKimRequestAsync(moduleId, 1))).Message);
        await _station.SavePrinterAsync();

        PrintKimResult result = null;
        var printed = await PrintStation.PrintedAsync(async () => result = await print.PrintKimAsync(moduleId, null, null));

        Assert.Contains("%PDF", System.Text.Encoding.ASCII.GetString(printed));
        var item = result.KimPrintItem;
        Assert.Equal((KimNumber, "2101000000019", 6, PrintKimStatus.Active), (item.KimNumber, item.BrNumber, item.PageCount, item.Status));
        Assert.Equal("Необходимо подтвердить все ранее отправленные на печать ИК",
            (await Assert.ThrowsAsync<InvalidOperationException>(() => print.PrintKimAsync(moduleId, null, null))).Message);

        var confirmed = await print.ConfirmPrintKimAsync(new ConfirmPrintKimInput { KimPrintId = item.Id, Status = PrintKimStatus.Printed });

        Assert.True(confirmed.PrintKimRequest.IsCompleted);
        var stats = await print.GetKimStatsAsync(moduleId);
        Assert.Equal((1, 1, 0), (stats.TotalSuccessfulCount, stats.KimsCount, stats.AllowedForPrintCount));
        await print.CreatePrintKimRequestAsync(moduleId, 1);
        Assert.Equal("Нет номеров КИМ для печати.",
            (await Assert.ThrowsAsync<InvalidOperationException>(() => print.PrintKimAsync(moduleId, null, null))).Message);
        print.UnloadInternetPackage(moduleId);
        Assert.False(print.IsKimLoaded(moduleId));
    }

    [Fact]
    public async Task DemoKim_IsBuiltFromTheSubjectsDemoMaterial_AndPrintedAsTheTestPrint()
    {
        var moduleId = await _station.Exam.ActivatedModuleAsync(1);
        var demo = _station.Get<IDemoKimPrintService>();

        var kim = await demo.GenerateKimAsync(moduleId);

        Assert.Equal((6, "2001000000012"), (kim.PageCount, kim.BrNumber));
        Assert.Equal("Принтер не настроен",
            (await Assert.ThrowsAsync<InvalidOperationException>(() => demo.Print(moduleId))).Message);
        await _station.SavePrinterAsync();
        PrintKimInfo info = null;
        Assert.NotEmpty(await PrintStation.PrintedAsync(async () => info = await demo.Print(moduleId)));
        Assert.Equal((PrintStation.Printer, 6, false), (info.PrinterName, info.PageCount, info.Success));

        info.Success = true;
        await demo.SavePrintResultAsync(info);
        var tests = _station.Get<ITestPrintInfoService>();
        Assert.True((await tests.GetAsync(moduleId)).Success);
        await demo.ResetTestPrintAsync(moduleId);
        Assert.False((await tests.GetAsync(moduleId)).Success);
    }

    [Fact]
    public async Task TestPage_IsPrinted_AndThePrinterSaved()
    {
        var page = _station.Get<ITestPagePrintService>();
        await _station.Exam.SaveStationAsync();

        Assert.NotEmpty(await PrintStation.PrintedAsync(() => page.PrintTestPageAsync(new PrinterDto { Name = PrintStation.Printer })));
        await page.SavePrinterAsync(new PrinterDto { Name = PrintStation.Printer });
        Assert.Equal(PrintStation.Printer, (await page.GetPrinterAsync()).Name);
    }
}
