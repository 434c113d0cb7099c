/*
 * Returns a copy of the image with each barcode ZXing decodes painted over in solid white, leaving
 * the input untouched. Each result's points become an upright bounding box, enlarged 45 pixels per
 * side for QR codes and, for EAN-13 codes with orientation 0, widened and moved upward; other
 * formats get the bare box.
 */
using OpenCvSharp;
using ZXing;
using ZXing.Common;
using ZXing.OpenCV;

namespace RecognitionModule.Core.Utilities
{
    internal static class BarcodeDetector
    {
        /// <summary>
        /// Метод для поиска и закрытия баркодов на изображении.
        /// </summary>
        internal static Mat ReturnCleanImage(Mat img)
        {
            var image = img.Clone();

            BarcodeReader reader = new()
            {
                AutoRotate = true,
                Options = new DecodingOptions()
                {
                    ReturnCodabarStartEnd = false,
                    TryHarder = true,
                    PureBarcode = true,
                    TryInverted = true
                }
            };

            // Ищем все штрихкоды
            Result[] results = reader.DecodeMultiple(img);

            // если найдены баркоды закрываем их на изображении
            if (results != null)
            {
                // DecodeMultiple gives null when nothing is found; the clone is then returned
                // unchanged.
                foreach (var result in results)
                {
                    var rect = Cv2.MinAreaRect(result.ResultPoints.Select(x => new Point2f
                    {
                        X = x.X,
                        Y = x.Y
                    }).ToList()).BoundingRect();

                    // angle is null for a result that carries no ORIENTATION
                    // entry.
                    result.ResultMetadata.TryGetValue(ResultMetadataType.ORIENTATION, out object angle);

                    if (result.BarcodeFormat == BarcodeFormat.QR_CODE)
                        rect.Inflate(45, 45);
                    else if (result.BarcodeFormat == BarcodeFormat.EAN_13 && angle is int a && a == 0)
                    {
                        // Both margins use the width from before inflating: a 200-pixel-wide code
                        // gains 25 px left and right and 40 px above and below.
                        rect.Inflate(25, (int)(rect.Width * 0.2));
                        rect = Rect.FromLTRB(rect.Left, rect.Top - 20, rect.Right, rect.Bottom - 25);
                    }

                    // Thickness -1 fills the box.
                    Cv2.Rectangle(image, rect, Scalar.White, -1);
                }
            }
            return image;
        }
    }
}
