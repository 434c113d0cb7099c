/*
 * Classifies a read barcode into a blank type, using UnknownBlank for unreadable ones, and
 * extracts a linked EAN-13 from the second 13-character block of longer data.
 */
using BarCodesUtils;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.BlankTypeDetector;
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models;
using Shared.Domain.Extensions;

namespace Scan.Domain.Services.BlankTypeDetector;

public class BlankTypeDetector : IBlankTypeDetector
{
    public BlankBarcodeType Detect(Barcode barcode)
    {
        if (barcode.Status != BarcodeStatus.Ok)
            return BlankBarcodeType.UnknownBlank;

        return BarcodeTypeDetector.Detect(barcode.Value);
    }

    public virtual string GetLinkedBarcode(string data)
    {
        // Null data throws here. Data shorter than 26 characters has no second block and returns
        // null.
        if (data.Length < 26) return null;

        var eanStart = data.Substring(13, 13);
        if (!eanStart.StartsWith("2") || !eanStart.IsValidEan13()) return null;

        return eanStart;
    }
}
