/*
 * Works out how many degrees a scanned blank is turned, from the image's aspect and the position
 * of one of its barcodes. CalcAngle first sees whether the image is taller than wide and compares
 * that with the orientation the blank type should have. It then compares where the barcode was
 * found with where that blank type places it. The two private lookups give the expected
 * orientation and the expected barcode position, both keyed by blank type and station code. The
 * result is always 0, 90, 180 or 270.
 */
using System.Drawing;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ProcessImage;
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.Services.ProcessImage;

/// <summary>
/// Сервис для определения ориентации бланка на изображении
/// </summary>
internal class ImageOrientationService : IImageOrientationService
{
    public int CalcAngle(Size size, List<Barcode> barcodes, BlankBarcodeType blankType, FormStationCodes blankSubType)
    {
        // A square image counts as horizontal, because equal sides fail the strict comparison.
        var isVertical = size.Height > size.Width;

        var blankOrientation = GetBlankOrientation(blankType, blankSubType);

        // A matrix barcode is preferred when there is one. With no matrix, the first barcode is
        // used. An empty list makes First throw.
        var barcode = barcodes.FirstOrDefault(b => b.Type == BarcodeType.Matrix) ?? barcodes.First();

        var barcodeLocation = barcode.Location;

        var blankBarcodeLocation = GetBarcodeLocation(blankType, blankSubType, barcode.Type);

        // Here the enum's integer value 1 stands for a vertical image and 0 for a horizontal one.
        // When the aspect matches, only a half turn is possible: 0 if the found location contains
        // the expected flag, otherwise 180.
        if ((int)blankOrientation == (isVertical ? 1 : 0))
        {
            return !barcodeLocation.HasFlag(blankBarcodeLocation) ? 180 : 0;
        }

        // The low bit of the difference between the two enum values splits a quarter turn into its
        // two directions.
        var diff = Math.Abs((barcodeLocation - blankBarcodeLocation) & 1);

        // Barcodes found in the BottomRight or TopLeft corner swap the mapping of that bit between
        // 90 and 270.
        return barcodeLocation != BarcodeLocation.BottomRight && barcodeLocation != BarcodeLocation.TopLeft
            ? (diff == 0 ? 270 : 90)
            : (diff == 0 ? 90 : 270);
    }

    /// <summary>
    /// Only ProtocolIr blanks with the listed station codes are horizontal. Every other blank type
    /// and station is vertical.
    /// </summary>
    private static BlankOrientationType GetBlankOrientation(BlankBarcodeType blankType, FormStationCodes blankSubType)
    {
        return blankType switch
        {
            BlankBarcodeType.ProtocolIr when blankSubType is
                FormStationCodes.Station502 or
                FormStationCodes.Station503 or
                FormStationCodes.Station1202 or
                FormStationCodes.Station1302 or
                FormStationCodes.Station1900 or
                FormStationCodes.Station5021 or
                FormStationCodes.Station5023 or
                FormStationCodes.Station13031 or
                FormStationCodes.Station13033
                => BlankOrientationType.Horizontal,

            _ => BlankOrientationType.Vertical
        };
    }

    /// <summary>
    /// The barcode type changes the answer only for station 1204 and for the 1302/13031/13033
    /// group. There the matrix and the other barcode sit in different corners.
    /// </summary>
    private static BarcodeLocation GetBarcodeLocation(BlankBarcodeType blankType, FormStationCodes blankSubType,
        BarcodeType bt)
    {
        return blankType switch
        {
            BlankBarcodeType.BlankStrict
                or BlankBarcodeType.BlankDistribution
                or BlankBarcodeType.Regional
                or BlankBarcodeType.Federal
                or BlankBarcodeType.Control
                or BlankBarcodeType.Extra => BarcodeLocation.Bottom,
            
            BlankBarcodeType.Project => BarcodeLocation.Bottom,
            
            BlankBarcodeType.ProtocolIr => blankSubType switch
            {
                FormStationCodes.Station1202 => BarcodeLocation.BottomRight,
                FormStationCodes.Station1204 => bt == BarcodeType.Matrix
                    ? BarcodeLocation.BottomRight
                    : BarcodeLocation.TopRight,
                FormStationCodes.Station1302 or
                    FormStationCodes.Station13031 or
                    FormStationCodes.Station13033 => bt == BarcodeType.Matrix
                    ? BarcodeLocation.TopRight
                    : BarcodeLocation.BottomLeft,
                FormStationCodes.Station1800 => BarcodeLocation.Top,
                _ => BarcodeLocation.BottomRight
            },
            
            _ => BarcodeLocation.BottomRight
        };
    }
}
