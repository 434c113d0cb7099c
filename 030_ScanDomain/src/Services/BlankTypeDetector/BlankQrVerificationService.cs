/*
 * Parses a blank's QR text into a verification result holding its barcode, linked next-blank code,
 * subject, region, station and station GUID, and reports through the return value whether parsing
 * succeeded.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.BlankTypeDetector;
using Scan.Domain.Shared.Models;
using Scan.Domain.Utils;
using Shared.Domain.Extensions;

namespace Scan.Domain.Services.BlankTypeDetector;

internal class BlankQrVerificationService : IBlankQrVerificationService
{
    public virtual bool Verify(string qrCode, ScanExamInfo input, out BlankQrVerificationResult result)
    {
        // Null or empty input leaves result null. A QR that fails to parse yields a non-null
        // result marked UnknownBlank with subject 0, so callers must check the return value first.
        result = null;
        if (string.IsNullOrEmpty(qrCode))
            return false;

        result = new BlankQrVerificationResult();
        if (BlankQrInfo.TryParse(qrCode, out var qr))
        {
            result = new BlankQrVerificationResult
            {
                Ean13 = qr.Barcode,
                NextBlankEan13 = qr.ParentBarcode.IsValidEan13() ? qr.ParentBarcode : null,
                SubjectCode = qr.SubjectCode,
                RegionCode = qr.QrStationInfo.Region,
                StationCode = qr.QrStationInfo.Ppe,
                StationGuid = qr.StationGuid
            };
            return true;
        }

        result.BlankType = BlankBarcodeType.UnknownBlank;
        result.SubjectCode = 0;
        return false;
    }
}
