/*
 * Derives a blank's type, subtype and page position from the barcodes found on a scan. Parse picks
 * one barcode to classify, preferring the first QR over the first EAN-13. It passes that barcode
 * to the type, subtype and page detectors and keeps both raw values in the result.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.BlankTypeDetector;
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models;
using Scan.Domain.Utils;
using Shared.Domain.Extensions;

namespace Scan.Domain.Services.BlankTypeDetector;

public class BlankTypeService : IBlankTypeService
{
    private readonly IBlankTypeDetector _btDetector;
    private readonly IBlankSubTypeDetector _bstDetector;
    private readonly IFormPageDetector _formPageDetector;

    public BlankTypeService(IBlankTypeDetector btDetector, IBlankSubTypeDetector bstDetector, IFormPageDetector formPageDetector)
    {
        _btDetector = btDetector;
        _bstDetector = bstDetector;
        _formPageDetector = formPageDetector;
    }

    public virtual BlankType Parse(IEnumerable<Barcode> barcodes)
    {
        var qr = barcodes.FirstOrDefault(b => b.Type == BarcodeType.Qr);
        var ean = barcodes.FirstOrDefault(b => b.Type == BarcodeType.Ean13);
        var barcode = qr ?? ean;
        var info = Parse(barcode);
        var page = _formPageDetector.GetPageInfo(barcode);
        return new BlankType
        {
            Qr = qr?.Value,
            Ean13 = ean?.Value,
            Type = info.Type,
            SubType = info.SubType,
            PageNo = page?.PageNo ?? 1,
            PageCount = page?.PageCount ?? 1
        };
    }

    public virtual string GetLinkedBarcode(string data)
    {
        // Needs data of at least 26 characters; characters 13 to 25 are returned only when they
        // begin with 2 and form a valid EAN-13.
        if (data.Length < 26) return null;

        var eanStart = data.Substring(13, 13);
        if (!eanStart.StartsWith("2") || !eanStart.IsValidEan13()) return null;

        return eanStart;
    }

    public BlankBarcodeType GetBlankType(string ean13)
    {
        return _btDetector.Detect(new Barcode
            { Type = BarcodeType.Ean13, Value = ean13 });
    }

    private BarcodeInfo Parse(Barcode barcode)
    {
        // With no barcode at all, both detectors are skipped and the blank is UnknownBlank with an
        // Unknown subtype.
        if (barcode == null) return Unknown();

        return new BarcodeInfo
        {
            Type = _btDetector.Detect(barcode),
            SubType = _bstDetector.Detect(barcode)
        };
    }

    private BarcodeInfo Unknown()
    {
        return new BarcodeInfo
        {
            Type = BlankBarcodeType.UnknownBlank,
            SubType = FormStationCodes.Unknown
        };
    }
}
