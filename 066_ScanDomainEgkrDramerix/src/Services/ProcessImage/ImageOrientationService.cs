using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ProcessImage;
using Scan.Domain.Shared.Models;
using Scan.Domain.Shared.Enums;

namespace Scan.Domain.Egkr.Dramerix.Services.ProcessImage
{
    /// <summary>
    /// Computes the clockwise-or-back rotation, one of 0, 90, 180 or 270, that brings a scanned
    /// blank upright.
    /// </summary>
    internal class ImageOrientationService : IImageOrientationService
    {
        /// <summary>
        /// Barcodes must not be empty: First throws InvalidOperationException when no barcode was
        /// found.
        /// </summary>
        public int CalcAngle(Size size, List<Barcode> barcodes, BlankBarcodeType blankType, FormStationCodes blankSubType)
        {
            var width = size.Width;
            var height = size.Height;

            // Determine what type of blank we have. If height > width, then vertical=1
            int ix = height > width ? 1 : 0;

            // The orientation of the blank: horizontal=0, vertical=1
            BlankOrientationType fov = GetBlankOrientation(blankType, blankSubType);

            // Since we only decode one barcode, we try to take the first one (most often it is Datamatrix)
            var barcode = barcodes.FirstOrDefault(b => b.Type == BarcodeType.Datamatrix) ?? barcodes.First();

            // We define the location of the barcode
            var currentLocation = barcode.Location;

            // Expected location of the barcode
            var necessaryLocation = GetBarcodeLocation(blankType, blankSubType, barcode.Type);


            // The comparison relies on the numeric value of BlankOrientationType matching ix. A
            // square image gives ix 0, so it is treated as wider than tall. For example, 1000x1400
            // gives ix 1.
            if (ix == (int)fov)
            {
                // Orientation verified. Define the rotation angle
                return currentLocation.HasFlag(necessaryLocation) ? 0 : 180;
            }

            // The blank orientation is wrong. The blank has to be turned by 90 or 270 degrees
            // Necessary rotation corresponds to the position of the barcode

            // Determine the direction of rotation
            if (Math.Abs((int)barcode.Location - (int)necessaryLocation)%2 == 0)
            {
                // In the even case a lower barcode means 90 and any other means 270; the odd case
                // below swaps them.
                return currentLocation == BarcodeLocation.LeftDown || currentLocation == BarcodeLocation.RightDown
                    ? 90
                    : 270;
            }

            // Odd locations are determined from the expected one
            return currentLocation == BarcodeLocation.LeftDown || currentLocation == BarcodeLocation.RightDown
                ? 270
                : 90;
        }


        /// <summary>
        /// Only BlankA4Back with one of the listed sub-types is horizontal; every other blank is
        /// vertical.
        /// </summary>
        private static BlankOrientationType GetBlankOrientation(BlankBarcodeType blankType, FormStationCodes blankSubType)
        {
            switch (blankType)
            {
                case BlankBarcodeType.BlankA4Back:
                    switch (blankSubType)
                    {
                        case FormStationCodes.Forma0502:
                        case FormStationCodes.Forma0503:
                        case FormStationCodes.Forma1202:
                        case FormStationCodes.Forma1302:
                        case FormStationCodes.Forma1900:
                        case FormStationCodes.Forma5021:
                        case FormStationCodes.Forma5023:
                        case FormStationCodes.Forma13031:
                        case FormStationCodes.Forma13033:

                            return BlankOrientationType.Horizontal;
                        default:
                            return BlankOrientationType.Vertical;
                    }
                default:
                    return BlankOrientationType.Vertical;
            }
        }


        /// <summary>
        /// Get the required location of the bar code.
        /// Rotation during processing is performed by calculating the difference between actual and proper.
        /// When defining the desired location, this factor is taken into account.
        /// </summary>
        /// <param name="blankType"></param>
        /// <param name="blankSubType"></param>
        /// <param name="bt"></param>
        /// <returns></returns>
        private static BarcodeLocation GetBarcodeLocation(BlankBarcodeType blankType, FormStationCodes blankSubType, BarcodeType bt)
        {
            // For some sub-types the expected spot depends on the barcode type. Because CalcAngle
            // prefers a Datamatrix, the non-Datamatrix spot applies only when none was found.
            switch (blankType)
            {
                case BlankBarcodeType.BlankAnswers:
                case BlankBarcodeType.BlankRegistration:
                case BlankBarcodeType.BlankAdditionalA4:
                case BlankBarcodeType.BlankAdditionalA5:
                case BlankBarcodeType.BlankAdditionalA4Back:
                case BlankBarcodeType.BlankA5Registration:
                case BlankBarcodeType.BlankMarksheets:
                    return BarcodeLocation.LeftCenter;

                case BlankBarcodeType.BlankA4Back:
                    switch (blankSubType)
                    {
                        case FormStationCodes.Forma1204:
                            return bt == BarcodeType.Datamatrix ? BarcodeLocation.LeftDown : BarcodeLocation.Center;
                        case FormStationCodes.Forma1302:
                            return bt == BarcodeType.Datamatrix ? BarcodeLocation.Center : BarcodeLocation.RightCenter;
                        case FormStationCodes.Forma1800:
                            return BarcodeLocation.LeftUp;
                        case FormStationCodes.Forma13031:
                        case FormStationCodes.Forma13033:
                            return bt == BarcodeType.Datamatrix ? BarcodeLocation.Center : BarcodeLocation.RightCenter;
                        // Sub-types not listed, and other blank types, expect the barcode at
                        // LeftDown.
                        default:
                            return BarcodeLocation.LeftDown;
                    }
                default:
                    return BarcodeLocation.LeftDown;
            }
        }
    }
}
