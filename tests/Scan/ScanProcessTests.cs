/*
 * Calls the scan process services directly on a ScanStation: refusals for an unknown session and
 * for bad barcodes, and the grid template and help that a scan and its room yield.
 */
using Scan.Application.Contracts.Services;

namespace Tests.Scan;

/// <summary>The scan process's rules that ScanApi's routes don't reach: EAN-13 checks, grid template and help.</summary>
[Collection("scan")]
public class ScanProcessTests
{
    [Fact]
    public async Task WrongEan13sAndUnknownSessions_AreRefused()
    {
        using var station = new ScanStation();
        var scans = station.Get<IScanService>();

        await Assert.ThrowsAsync<InvalidOperationException>(() => station.Get<IScanProcessService>()
            .ProcessImageAsync("scan.png", ScanStation.Blank("2000000000015"), station.ModuleId, 9999));
        Assert.False(await scans.IsValidEan13Async("2000000000016"));
        // The check digit here is valid (2 + 3 + 3 = 8, check 2), so this refusal comes from the
        // blank-type check, not from the checksum.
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

        // The page carries no barcode, so no grid template exists until a blank number is set.
        Assert.Null(await grids.GetGridTemplateAsync(scan.Id));
        await station.Get<IScanService>().SetBlankNumberAsync(scan.Id, "2200000000019");
        var grid = await grids.GetGridTemplateAsync(scan.Id);

        Assert.Equal("image/png", grid!.ContentType);
        // Bytes 1 to 3 of a PNG signature spell PNG.
        Assert.True(grid.Data.AsSpan(1, 3).SequenceEqual("PNG"u8));
        Assert.StartsWith(@"{\rtf1", await station.Get<IHelpService>().GetHelpAsync(station.RoomId));
    }
}
