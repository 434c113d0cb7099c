/*
 * Computes an integer angle from the image size, the detected barcodes, the blank type and the
 * subtype.
 */
using System.Drawing;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.Shared.Contracts.ProcessImage;

public interface IImageOrientationService
{
    int CalcAngle(Size size, List<Barcode> barcodes,
        BlankBarcodeType blankType,
        FormStationCodes blankSubType);
}
