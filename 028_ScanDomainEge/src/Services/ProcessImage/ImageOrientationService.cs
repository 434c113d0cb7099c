/*
 * Works out by how many degrees (0, 90, 180 or 270) a scanned blank image is turned, from the
 * image size and where a barcode was found on it. CalcAngle picks one barcode and asks
 * GetBlankOrientation for the orientation the blank type is printed in. It asks GetBarcodeLocation
 * for where that barcode should sit, then compares the expected position with the detected one.
 * Both helpers are pure lookups on the blank type, its form station subtype and the barcode type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ProcessImage;
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.Ege.Services.ProcessImage;

class ImageOrientationService : IImageOrientationService
{
    public int CalcAngle(Size size, List<Barcode> barcodes, BlankBarcodeType blankType, FormStationCodes blankSubType)
    {
        // This value is 1 when the image is taller than wide and 0 otherwise, square images
        // included. It is compared as an integer with the BlankOrientationType value, so the
        // enum's underlying numbers decide what counts as a match.
        var isLandscape = size.Height > size.Width ? 1 : 0;
        var blankOrientation = GetBlankOrientation(blankType, blankSubType);

        // Precondition: barcodes holds at least one item, because First throws on an empty list
        // when no Datamatrix is present. The chosen barcode's Type also selects the expected
        // position for DataMatrixV2 blanks.
        var barcode = barcodes.FirstOrDefault(b => b.Type == BarcodeType.Datamatrix) ?? barcodes.First();
        var realBarcodePosition = barcode.Location;
        var barcodePosition = GetBarcodeLocation(blankType, blankSubType, barcode.Type);

        // When the shape test matches, only a half turn is possible: the result is 180 unless the
        // detected location has every flag bit of the expected location set.
        if (isLandscape == (int)blankOrientation)
            return !realBarcodePosition.HasFlag(barcodePosition) ? 180 : 0;

        // Otherwise the image is a quarter turn off. Subtracting the two enum values yields their
        // underlying integers, and the parity of the gap, together with whether the barcode sits
        // at BotLeft or TopRight, picks the angle. Example: an even gap with the barcode at
        // BotLeft gives 270, and an odd gap gives 90.
        switch (Math.Abs(barcode.Location - barcodePosition) % 2)
        {
            case 0:
                return realBarcodePosition == BarcodeLocation.BotLeft || realBarcodePosition == BarcodeLocation.TopRight ? 270 : 90;
            case 1:
                return realBarcodePosition == BarcodeLocation.BotLeft || realBarcodePosition == BarcodeLocation.TopRight ? 90 : 270;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Only DataMatrixV2 blanks of the listed form station subtypes are portrait; every other
    /// subtype and every other blank type is landscape.
    /// </summary>
    private static BlankOrientationType GetBlankOrientation(BlankBarcodeType blankType,
        FormStationCodes blankSubType)
    {
        return blankType == BlankBarcodeType.DataMatrixV2
            ? blankSubType switch
            {
                FormStationCodes.Created_float_std_502 or FormStationCodes.Merge_503 or
                    FormStationCodes.Created_120_2 or FormStationCodes.Merge_130_2
                    or FormStationCodes.Processing_150_02 or FormStationCodes.Created_float_std_502_1
                    or FormStationCodes.Created_float_std_502_3
                    or FormStationCodes.ResultsAcceptanceStation140_110
                    or FormStationCodes.ResultsAcceptanceStation140_130 => BlankOrientationType.Portrait,
                _ => BlankOrientationType.Landscape
            }
            : BlankOrientationType.Landscape;
    }

    /// <summary>
    /// The listed types and BarcodeFormAndBlankNumbers expect the barcode at Top. For DataMatrixV2,
    /// the subtype and whether the barcode is a Datamatrix decide. Any other value, including a
    /// flag combination that matches no case exactly, falls back to TopRight.
    /// </summary>
    private static BarcodeLocation GetBarcodeLocation(BlankBarcodeType blankType, FormStationCodes blankSubType,
        BarcodeType bt)
    {
        switch (blankType)
        {
            case BlankBarcodeType.FormNumber:
            case BlankBarcodeType.BlankNumber:
            case BlankBarcodeType.Datamatrix_1:
            case BlankBarcodeType.Datamatrix_2:
            case BlankBarcodeType.Datamatrix_3:
            case BlankBarcodeType.Datamatrix_4:
                return BarcodeLocation.Top;
        }
        switch (blankType)
        {
            case BlankBarcodeType.BarcodeFormAndBlankNumbers:
                return BarcodeLocation.Top;
            case BlankBarcodeType.DataMatrixV2:
            {
                return blankSubType switch
                           {
                               FormStationCodes.Merge_130_2
                                   or FormStationCodes.ResultsAcceptanceStation140_110
                                   or FormStationCodes.ResultsAcceptanceStation140_130 =>
                               bt == BarcodeType.Datamatrix
                                   ? BarcodeLocation.BotRight
                                   : BarcodeLocation.TopLeft,
                               FormStationCodes.Created_120_4 =>
                               bt == BarcodeType.Datamatrix
                                   ? BarcodeLocation.TopRight
                                   : BarcodeLocation.BotRight,
                               FormStationCodes.Processing_150_01 => BarcodeLocation.Bot,
                               _ => BarcodeLocation.TopRight
                           };
            }
        }

        return BarcodeLocation.TopRight;
    }
}
