/*
 * Reads the page number and page count from a barcode. Two fixed EAN-13 values mark pages 1 and 2
 * of a two-page blank, and any non-EAN-13 barcode is parsed as form QR data.
 */
using Scan.Domain.Shared.Contracts.BlankTypeDetector;
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models;
using Scan.Domain.Utils;

namespace Scan.Domain.Services.BlankTypeDetector;

internal class FormPageDetector : IFormPageDetector
{
    public PageInfo GetPageInfo(Barcode barcode)
    {
        if (barcode == null || barcode.Status != BarcodeStatus.Ok)
            return null;

        if (barcode.Type == BarcodeType.Ean13)
        {
            switch (barcode.Value)
            {
                case "2160000010039":
                    return new PageInfo
                    {
                        PageNo = 1,
                        PageCount = 2
                    };
                case "2160000020038":
                    return new PageInfo
                    {
                        PageNo = 2,
                        PageCount = 2
                    };
            }

            // Any other EAN-13 value carries no page information and yields null.
            return null;
        }

        // Only the page fields of the parsed info are read here; a null parse result also yields
        // null.
        var info = FormQrInfo.Parse(Guid.Empty, barcode.Value);
        if (info == null)
            return null;

        return new PageInfo
        {
            PageNo = info.PageNo,
            PageCount = info.FullPageCount
        };
    }
}
