/*
 * Image preparation and geometry helpers for lining a scanned form up with its template. Reference
 * marks are found as solid squares: the image is inverted and blurred, and outermost contours are
 * simplified. A contour counts if it has four vertices, a 40–75 px box and more than 85% filled
 * pixels, searched across the whole image or inside windows around expected positions. GetRect
 * supplies the corners of very large quadrilaterals to Drawer.FillLargePoly. PrepareImage chains
 * barcode removal, that fill, binarization and blanking of configured fields, and
 * AnalyzeHomography logs readings of an alignment matrix.
 */
using Microsoft.Extensions.Logging;
using OpenCvSharp;
using RecognitionModule.Core.Configuration;
using RecognitionModule.Core.Logging;
using RecognitionModule.Core.Utilities;
using RecognitionModule.Features.Binarization;
using BarcodeDetector = RecognitionModule.Core.Utilities.BarcodeDetector;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace RecognitionModule.Features.Alignment.Helpers
{
    internal class AlignmentFunctions
    {
        /// <summary>
        /// Each window spans searchRadius on every side of a target, clipped to the image, and
        /// marks found in it are shifted back to full-image coordinates. A target may yield several
        /// points or none, and overlapping windows can report the same mark twice, so the result is
        /// not paired with targetPoints.
        /// </summary>
        internal List<Point2d> GetReperPointsNew(Mat img, List<Point2d> targetPoints, int searchRadius = 200)
        {
            List<Point2d> foundPoints = new();
            using (var IsolatedImage = new Mat())
            {
                // 1. Предварительная обработка для удаления помех
                Cv2.Threshold(img, IsolatedImage, 127, 255, ThresholdTypes.BinaryInv);
                // Inversion makes dark marks nonzero for FindContours and CountNonZero, and the
                // grey halo left by the blur still counts as nonzero.
                Cv2.GaussianBlur(IsolatedImage, IsolatedImage, new OpenCvSharp.Size(3, 3), sigmaX: 1, sigmaY: 1);

                foreach (var targetPoint in targetPoints)
                {
                    // 2. Определяем область поиска
                    int xStart = Math.Max(0, (int)(targetPoint.X - searchRadius));
                    int yStart = Math.Max(0, (int)(targetPoint.Y - searchRadius));
                    int xEnd = Math.Min(img.Width, (int)(targetPoint.X + searchRadius));
                    // Example: a target at (100, 500) with radius 200 gives columns 0 to 300 and
                    // rows 300 to 700, provided the image is at least 700 rows tall.
                    int yEnd = Math.Min(img.Height, (int)(targetPoint.Y + searchRadius));

                    // 3. Вырезаем область поиска
                    var searchRegion = new Rect(xStart, yStart, xEnd - xStart, yEnd - yStart);
                    using (var roi = IsolatedImage[searchRegion])
                    {
                        // 4. Ищем контуры в области поиска
                        Cv2.FindContours(roi, out var contours, out var hierarchy, RetrievalModes.Tree, ContourApproximationModes.ApproxSimple);

                        for (int i = 0; i < contours.Length; i++)
                        {
                            // Only top-level contours are tested, so shapes nested inside another
                            // contour of the window are skipped.
                            if (hierarchy[i].Parent == -1)
                            {
                                var cnt = contours[i];
                                // The tolerance is 4% of the perimeter, which is 8 px for a 200 px
                                // outline.
                                var approx = Cv2.ApproxPolyDP(cnt, 0.04 * Cv2.ArcLength(cnt, true), true);
                                // Проверяем, является ли фигура квадратом
                                if (IsSquare(approx, 40, 75))
                                {
                                    var boundingRect = Cv2.BoundingRect(approx);
                                    var squareCenter = new Point2d(boundingRect.X + boundingRect.Width / 2.0 + xStart, boundingRect.Y + boundingRect.Height / 2.0 + yStart);

                                    using (var ROISquareNew = roi[boundingRect.TopLeft.Y, boundingRect.BottomRight.Y, boundingRect.TopLeft.X, boundingRect.BottomRight.X])
                                    {
                                        int blackPixelCount = Cv2.CountNonZero(ROISquareNew);
                                        var pixelHeight = ROISquareNew.Height;
                                        var pixelWidth = ROISquareNew.Width;
                                        var totalPixels = pixelHeight * pixelWidth;
                                        // A 50×50 box holding 2200 nonzero pixels scores 0.88 and
                                        // is kept.
                                        if ((double)blackPixelCount / totalPixels > 0.85)
                                            foundPoints.Add(squareCenter);
                                    }
                                }
                            }
                        }
                    }
                }
                return foundPoints;
            }
        }

        /// <summary>
        /// Runs the same square test over the whole image, so centres are already in image
        /// coordinates and every qualifying mark is returned.
        /// </summary>
        internal List<Point2d> GetReperPoints(Mat img)
        {
            List<Point2d> foundPoints = new();
            using (var IsolatedImage = new Mat())
            {
                Cv2.Threshold(img, IsolatedImage, 127, 255, ThresholdTypes.BinaryInv);
                Cv2.GaussianBlur(IsolatedImage, IsolatedImage, new Size(3, 3), sigmaX: 1, sigmaY: 1);
                Cv2.FindContours(IsolatedImage, out var contours, out var hierarchy, RetrievalModes.Tree, ContourApproximationModes.ApproxSimple);

                for (int i = 0; i < contours.Length; i++)
                {
                    if (hierarchy[i].Parent == -1)
                    {
                        var cnt = contours[i];
                        var approx = Cv2.ApproxPolyDP(cnt, 0.04 * Cv2.ArcLength(cnt, true), true);

                        // Фильтруем шум и выбираем квадратные области
                        if (IsSquare(approx, 40, 75))
                        {
                            var boundingRect = Cv2.BoundingRect(approx);
                            using (var ROISquareNew = IsolatedImage[boundingRect.TopLeft.Y, boundingRect.BottomRight.Y, boundingRect.TopLeft.X, boundingRect.BottomRight.X])
                            {
                                int blackPixelCount = Cv2.CountNonZero(ROISquareNew);
                                var pixelHeight = ROISquareNew.Height;
                                var pixelWidth = ROISquareNew.Width;
                                var totalPixels = pixelHeight * pixelWidth;
                                if ((double)blackPixelCount / totalPixels > 0.85)
                                {
                                    var squareCenter = new Point2d(boundingRect.X + boundingRect.Width / 2.0, boundingRect.Y + boundingRect.Height / 2.0);
                                    foundPoints.Add(squareCenter);
                                }
                            }
                        }
                    }
                }

                return foundPoints;
            }
        }

        /// <summary>
        /// Tree retrieval without a parent check examines nested contours too, so one thick frame
        /// can contribute both its outer and inner edge. Each qualifying contour adds four corners:
        /// top-left, bottom-right, top-right, bottom-left. With none, the list is empty.
        /// </summary>
        internal List<Point2f> GetRect(Mat image)
        {
            List<Point2f> blackRectanglePoints = new();
            using var gray = image.Clone();
            using var result = new Mat();

            Cv2.Threshold(gray, result, 127, 255, ThresholdTypes.BinaryInv);
            Cv2.FindContours(result, out var contours, out var hierarchy, RetrievalModes.Tree, ContourApproximationModes.ApproxSimple);

            foreach (var contour in contours)
            {
                var approx = Cv2.ApproxPolyDP(contour, 0.01 * Cv2.ArcLength(contour, true), true);
                if (approx.Length == 4)
                {
                    var boundingRect = Cv2.BoundingRect(approx);

                    // The limits are absolute pixels, whatever the image size.
                    if (boundingRect.Width > 1500 && boundingRect.Height > 2000)
                    {
                        blackRectanglePoints.Add(boundingRect.TopLeft);
                        blackRectanglePoints.Add(boundingRect.BottomRight);
                        blackRectanglePoints.Add(new Point2f { X = boundingRect.X + boundingRect.Width, Y = boundingRect.Y });
                        blackRectanglePoints.Add(new Point2f { X = boundingRect.X, Y = boundingRect.Y + boundingRect.Height });
                    }
                }
            }

            return blackRectanglePoints;
        }

        /// <summary>
        /// Returns a new Mat for the caller to dispose; the input is only read, since
        /// ReturnCleanImage works on a copy.
        /// </summary>
        internal Mat PrepareImage(Mat input, Config c, bool IsTemplate = false, bool IsNeedCleanCells = true)
        {
            using (var IsolatedImage = BarcodeDetector.ReturnCleanImage(input))
            {
                Mat inputBinarize = IsolatedImage;
                // FillLargePoly draws into the Mat it receives, so IsolatedImage itself is filled
                // before it is binarized below. Templates skip this step.
                if(!IsTemplate)
                    inputBinarize = Drawer.FillLargePoly(inputBinarize);

                // Every configured field is filled white on the binarized bytes (border -1): cell
                // fields are enlarged by 4 px per side, checkboxes and signatures shrunk by 6. The
                // result is decoded as grayscale.
                using (var resultedImage = Cv2.ImDecode(Drawer.DrawRect(new Binarization.Binarization().Binarize(IsolatedImage, IsNeedCleanCells).ProcessedImage, c, 4, Scalar.White), ImreadModes.Grayscale))
                {
                    Cv2.GaussianBlur(resultedImage, resultedImage, new OpenCvSharp.Size(3, 3), sigmaX: 2, sigmaY: 2);
                    // A clone is returned because resultedImage is disposed when the using block
                    // ends.
                    return resultedImage.Clone();
                }
            }
        }

        internal Mat PrepareImageNew(Mat image)
        {
            // An empty input gives null after a console message.
            if (image.Empty())
            {
                Console.WriteLine("Ошибка загрузки изображения");
                return null;
            }

            // Очистка изображения от штрихкодов
            using var preparedImage = BarcodeDetector.ReturnCleanImage(image);
            Cv2.Threshold(preparedImage, preparedImage, 127, 255, ThresholdTypes.Binary);
            using (var IsolatedImage = preparedImage.Clone())
            {
                Cv2.FindContours(IsolatedImage, out var contours, out _, RetrievalModes.Tree, ContourApproximationModes.ApproxSimple);
                var filteredContours = contours.Where(cnt =>
                {
                    double contourArea = Cv2.ContourArea(cnt);
                    // Only areas strictly between 1 and 10000 px² are kept, so a 100×100 region,
                    // at exactly 10000, is left alone.
                    return contourArea > 1 && contourArea < 10000; // проверка площади контура
                }).ToList();

                Cv2.DrawContours(IsolatedImage, filteredContours, -1, Scalar.White, thickness: 2);
                // The 2 px outline followed by the fill whitens each kept region along with its
                // edge.
                Cv2.FillPoly(IsolatedImage, filteredContours, Scalar.White);

                return IsolatedImage.Clone();
            }
        }

        /// <summary>
        /// H must be a 3×3 CV_64FC1 matrix for the At&lt;double&gt; reads. diffNorm is the largest
        /// absolute element of H minus the identity, which is 0 when H changes nothing.
        /// </summary>
        internal void AnalyzeHomography(Mat H, InternalLogger _logger, Guid operationId)
        {
            Mat identity = Mat.Eye(3, 3, MatType.CV_64FC1);
            double diffNorm = Cv2.Norm(H - identity, NormTypes.INF);

            // Вычисление трансляции, масштаба, угла
            double tx = H.At<double>(0, 2);
            double ty = H.At<double>(1, 2);
            double scaleX = H.At<double>(0, 0);
            double scaleY = H.At<double>(1, 1);
            // A pure 90° rotation has H[0,0] = 0 and H[1,0] = 1, which gives an angle of 90.
            double angle = Math.Atan2(H.At<double>(1, 0), H.At<double>(0, 0)) * 180 / Math.PI;

            double det = H.Determinant();

            _logger.Log(operationId, $"Анализ гомографии: норма={diffNorm:F4}, сдвиг=({tx:F2}, {ty:F2}), масштаб=({scaleX:F2}, {scaleY:F2}), угол={angle:F2}°, det={det:F4}", LogLevel.Trace);

            // The diagonal also carries the rotation's cosine, so a pure 9° turn (cos ≈ 0.988)
            // already exceeds the 0.01 tolerance and logs this warning.
            if (Math.Abs(scaleX - 1.0) > 0.01 || Math.Abs(scaleY - 1.0) > 0.01)
            {
                _logger.Log(operationId, "Обнаружено значительное масштабирование при выравнивании.", LogLevel.Warning);
            }
        }

        /// <summary>
        /// Both box sides must lie within [minSize, maxSize], but only width over height is
        /// bounded, from below, so 45×60 (0.75) fails while 75×40 passes.
        /// </summary>
        private bool IsSquare(Point[] shape, double minSize, double maxSize)
        {
            // Проверка на квадратность
            if (shape.Length != 4)
                return false;

            var rect = Cv2.BoundingRect(shape);
            // Проверка на размер
            if (rect.Width < minSize || rect.Width > maxSize || rect.Height < minSize || rect.Height > maxSize)
                return false;
            // Проверка на соотношение сторон
            double aspectRatio = (double)rect.Width / rect.Height;
            if (aspectRatio < 0.85)
                return false;
            return true;
        }
    }
}
