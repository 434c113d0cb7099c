using Audio.Application.Ege;
using ExamManagement.Application.Contracts.Services;
using Kim.Common.Infrastructure.Enums;
using Kim.Creator;
using Kim.Creator.ReadWriteCryptoKim;
using Kim.Crypto.Infrastructure;
using Kim.Entities.Entity;
using Kim.Entities.Packages;
using Print.Application.Contracts.Enums;
using Print.Application.Contracts.Models;
using Print.Application.Contracts.Services;
using Print.Application.Contracts.Services.Preparation;
using Print.Domain.Shared.Services;
using Reports.Domain;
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
    // the reports and the audio area (which also registers the readers of decrypted KIMs), as App.Configuration.Ege joins them
    private readonly PrintStation _station = new((s, c) =>
    {
        s.ConfigureReports();
        s.ConfigureAudioEge(c);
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
    public async Task Protocol23_IsSavedForTheModule()
    {
        var moduleId = await _station.Exam.ActivatedModuleAsync(1);
        await _station.SavePrinterAsync();
        var dir = Path.Combine(_station.Exam.Dir, "export");

        await _station.Get<IReportService>().SaveProtocol23Async(moduleId, dir);

        var file = Assert.Single(Directory.GetFiles(dir, "PROTOCOL_23_*.pdf", SearchOption.AllDirectories));
        Assert.StartsWith("%PDF", await File.ReadAllTextAsync(file));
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
        await _station.Get<IChecklistService>().CreateCheckListAsync(moduleId);
        var checker = _station.Get<ITestPrintChecker>();
        Assert.True(await checker.CompletedAsync(moduleId));
        await demo.ResetTestPrintAsync(moduleId);
        Assert.False(await checker.CompletedAsync(moduleId));
    }

    [Fact]
    public async Task Printers_AreListed_AndTheTestPagePrinted()
    {
        var printing = _station.Get<IPrintingService>();
        Assert.True(Assert.Single(printing.GetPrinters(), p => p.Name == PrintStation.Printer).AcceptingJobs);
        Assert.StartsWith("Не удалось выполнить печать на принтере missing",
            Assert.Throws<InvalidOperationException>(() => printing.Print(new PrinterDto { Name = "missing" }, new PrintingOptionsDto(), "x", [1])).Message);
        var page = _station.Get<ITestPagePrintService>();

        Assert.NotEmpty(await PrintStation.PrintedAsync(() => page.PrintTestPageAsync(new PrinterDto { Name = PrintStation.Printer })));
        await page.SavePrinterAsync(new PrinterDto { Name = PrintStation.Printer });
        Assert.Equal(PrintStation.Printer, (await page.GetPrinterAsync()).Name);
    }
}
