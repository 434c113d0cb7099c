/*
 * Maps a barcode to its form station code. Any barcode whose read status is not Ok gets Unknown,
 * and its value is not parsed.
 */
using BarCodesUtils;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.BlankTypeDetector;
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.Services.BlankTypeDetector;

public class BlankSubTypeDetector : IBlankSubTypeDetector
{
    public virtual FormStationCodes Detect(Barcode barcode)
    {
        if (barcode.Status != BarcodeStatus.Ok)
            return FormStationCodes.Unknown;

        return BarcodeTypeDetector.DetectFormStationCode(barcode.Value);
    }
}
