/*
 * Three ways to warp a scanned form onto a template's frame. Each returns an AlignmentResult
 * holding either the encoded warped image or Success false with an error text. AlignByRepers
 * detects reference marks on both images, undoes a quarter-turn rotation, pairs the marks by polar
 * angle and fits an affine transform. AlignWithoutRepers maps the four corners found by GetRect
 * with a perspective transform, and AlignBySift matches SIFT features and fits a RANSAC
 * homography. All three size the output to the template and fill uncovered areas with white.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenCvSharp;
using OpenCvSharp.Features2D;
using OpenCvSharp.Flann;
using RecognitionModule.Features.Alignment.Helpers;
using RecognitionModule.Features.Alignment.Metrics;
using RecognitionModule.Features.Alignment.Models;
using static RecognitionModule.Features.Alignment.Models.Polar;
using RecognitionModule.Core.Logging;
using RecognitionModule.Core.Configuration;
using RecognitionModule.Core.Utilities;
using L=Microsoft.Extensions.Logging.LogLevel;
using System.Diagnostics;

namespace RecognitionModule.Features.Alignment
{
    internal class AlignMethods
    {
        /// <summary>
        /// Выравнивание по реперным точкам
        /// </summary>
        /// <param name="originalImage">Выравнимаемое изображение</param>
        /// <param name="templateImage">Шаблон для выравнивания</param>
        /// <param name="cfg">Конфигурация приложения</param>
        /// <param name="_logger">Логгер</param>
        /// <param name="operationId">Идентификатор операции</param>
        /// <returns>Результат выравнивания изображения</returns>
        internal AlignmentResult AlignByRepers(Mat originalImage, Mat templateImage, Config cfg, InternalLogger _logger, Guid operationId)
        {
            // Detection works on a copy, so cleanup can be replaced without touching
            // originalImage. The finally block disposes whatever Mat cleanup refers to when the
            // method leaves. There is no catch here, so exceptions reach the caller.
            Mat cleanup = originalImage.Clone();
            try
            {


                AlignmentFunctions af = new AlignmentFunctions();

                // Определение реперных точек
                List<Point2d> imgRepers = af.GetReperPoints(cleanup);
                // Repers listed in the configuration take precedence; they are detected on the
                // template only when that list is empty.
                List<Point2d> templRepers = cfg.Repers.Count > 0 ? cfg.Repers : af.GetReperPoints(templateImage);

                // Extra marks on the scan are treated as noise: the image is prepared again from
                // originalImage and the marks are re-detected. A scan with fewer marks than the
                // template skips this step and fails the count check below.
                if (imgRepers.Count > templRepers.Count)
                {
                    _logger.Log(operationId, "На изображении найдено больше реперов, чем на шаблоне. Запуск предварительной очистки изображения.", L.Debug);
                    // Предварительная очистка изображения при необходимости
                    cleanup = af.PrepareImage(originalImage, cfg, false, true);

                    // Обновление данных после очистки
                    imgRepers = af.GetReperPoints(cleanup);
                    _logger.Log(operationId, $"Количество реперов после очистки: {imgRepers.Count}", L.Trace);
                }
                _logger.Log(operationId, $"Найдено реперов на изображении: {imgRepers.Count}", L.Trace);
                _logger.Log(operationId, $"Найдено реперов на шаблоне: {templRepers.Count}", L.Trace);

                // Pairing is one-to-one, so the counts must match exactly; 5 marks found against a
                // template with 4 ends here, even after cleanup.
                if (imgRepers.Count != templRepers.Count)
                {
                    return new AlignmentResult
                    {
                        Success = false,
                        Error = $"Не удалось выровнять бланк, пересканируйте изображение (не совпадает количество реперных точек ({imgRepers.Count}))"
                    };
                }
                // This is reached only with equal counts, so it catches the case where neither
                // image has any marks.
                if (imgRepers.Count == 0 || templRepers.Count == 0)
                {
                    return new AlignmentResult { Success = false, Error = "Не удалось обнаружить реперы" };
                }

                int angle = ImageOrientation.DetermineRotationAngle(templRepers, imgRepers);
                // Cases 90, 180 and 270 turn both the detection copy and the caller's
                // originalImage in place, so the final warp uses the turned scan; any other value
                // leaves both unchanged. Marks are detected again because their coordinates move
                // with the turn.
                switch (angle)
                {
                    case 90:
                        Cv2.Rotate(cleanup, cleanup, RotateFlags.Rotate90Counterclockwise);
                        Cv2.Rotate(originalImage, originalImage, RotateFlags.Rotate90Counterclockwise);
                        imgRepers = af.GetReperPoints(cleanup);
                        break;
                    case 180:
                        Cv2.Rotate(cleanup, cleanup, RotateFlags.Rotate180);
                        Cv2.Rotate(originalImage, originalImage, RotateFlags.Rotate180);
                        imgRepers = af.GetReperPoints(cleanup);
                        break;
                    case 270:
                        Cv2.Rotate(cleanup, cleanup, RotateFlags.Rotate90Clockwise);
                        Cv2.Rotate(originalImage, originalImage, RotateFlags.Rotate90Clockwise);
                        imgRepers = af.GetReperPoints(cleanup);
                        break;
                }

                // Вычисление полярных координат реперных точек
                List<PolarCoordinates.PolarCoordinate> imgPolars = PolarCoordinates.CardToPolar(imgRepers);
                List<PolarCoordinates.PolarCoordinate> templPolars = PolarCoordinates.CardToPolar(templRepers);

                // Сопоставление реперных точек
                var imgPts = imgPolars.OrderByDescending(x => x.Angle).Select(x => x.Origin).AsEnumerable();
                // Both lists are sorted by descending angle around their own bounding-box centre,
                // so the i-th image mark pairs with the i-th template mark. For the corners of a
                // 100×50 box, the angles are about 2.68 (bottom-left, since image Y grows
                // downward), 0.46 (bottom-right), -0.46 (top-right) and -2.68 (top-left), giving
                // the same corner order on both sides when the scan is upright.
                var templPts = templPolars.OrderByDescending(x => x.Angle).Select(x => x.Origin).AsEnumerable();

                // The output Mat is disposed in the inner finally, which runs after the return
                // expression has already encoded it.
                Mat h = new Mat();
                // EstimateAffine2D fits a 2×3 matrix that maps image marks to template marks, with
                // RANSAC setting aside pairs that disagree. WarpAffine then resamples
                // originalImage at the template's size.
                try
                {

                    // Вычисление аффинного преобразования
                    var affine = Cv2.EstimateAffine2D(
                        InputArray.Create(imgPts),
                        InputArray.Create(templPts),
                        method: RobustEstimationAlgorithms.RANSAC
                    );

                    // Применение аффинного преобразования к исходному изображению
                    Cv2.WarpAffine(originalImage, h, affine, templateImage.Size(), InterpolationFlags.Linear, BorderTypes.Constant, Scalar.White);

                    // AlignmentRatio is fixed at 1 here; the other two methods leave it unset.
                    return new AlignmentResult { Success = true, ProcessedImage = h.EncodeImage(), AlignmentRatio = 1, AlignmentMethod = "Reference points" };
                }
                finally { if (h != null) h.Dispose(); }
            }
            finally { cleanup.Dispose(); }
        }

        /// <summary>
        /// Выравнивание изображения без использования реперных точек
        /// </summary>
        /// <param name="originalImage">Выравнимаемое изображение</param>
        /// <param name="templateImage">Шаблон для выравнивания</param>
        /// <param name="_logger">Логгер</param>
        /// <param name="operationId">Идентификатор операции</param>
        /// <returns>Результат выравнивания изображения</returns>
        internal AlignmentResult AlignWithoutRepers(Mat originalImage, Mat templateImage, InternalLogger _logger, Guid operationId)
        {
            var af = new AlignmentFunctions();

            // GetPerspectiveTransform needs exactly four points on each side, in the same corner
            // order, so GetRect has to return the scan's and the template's corners consistently.
            var originalPoints = af.GetRect(originalImage);
            var templatePoints = af.GetRect(templateImage);
            _logger.Log(operationId, "Найдены углы прямоугольника на бланке: " + string.Join("; ", originalPoints.Select(x => x.ToString())), L.Trace);

            // h maps scan corners onto template corners, so the warp straightens the form's
            // rectangle into the template frame; Success is set without any further check.
            var h = Cv2.GetPerspectiveTransform(originalPoints, templatePoints);
            var dst = new Mat();
            Cv2.WarpPerspective(originalImage, dst, h, templateImage.Size(), InterpolationFlags.Linear, BorderTypes.Constant, Scalar.White);

            return new AlignmentResult { Success = true, ProcessedImage = dst.EncodeImage(), AlignmentMethod = "By rectangle" };
        }


        /// <summary>
        /// The minimum number of keypoints per image, and of ratio-test matches, required before a
        /// homography is attempted.
        /// </summary>
        readonly int MIN_MATCH_COUNT = 10;
        /// <summary>
        /// Выравнивание изображения с помощью SIFT (Scale-Invariant Feature Transform) и Flann matcher
        /// </summary>
        /// <param name="originalImage">Выравнимаемое изображение</param>
        /// <param name="templateImage">Шаблон для выравнивания</param>
        /// <param name="cfg">Конфигурация приложения</param>
        /// <param name="_logger">Логгер</param>
        /// <param name="operationId">Идентификатор операции</param>
        /// <returns>Результат выравнивания изображения</returns>
        internal AlignmentResult AlignBySift(Mat originalImage, Mat templateImage, Config cfg, InternalLogger _logger, Guid operationId)
        {

            // Seeds the calling thread's default OpenCV random generator with a fixed value, so
            // code drawing from it behaves the same on every call. Elapsed time is logged only on
            // success.
            Cv2.SetTheRNG(265);
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            _logger.Log(operationId, $"Запущен процесс выравнивания с помощью SIFT", L.Debug);

            try
            {
                if (originalImage.Empty() || templateImage.Empty())
                {
                    return new AlignmentResult { Success = false, Error = "Пустые изображения" };
                }
                _logger.Log(operationId, $"Изображения не пусты, продолжаем", L.Trace);

                using (var sift = SIFT.Create(
                    nFeatures: 0,        // Максимальное количество ключевых точек (0 = без ограничений)
                    nOctaveLayers: 3,    // Количество слоев в октаве
                    contrastThreshold: 0.04, // Порог контрастности
                    edgeThreshold: 10,   // Пороговый коэффициент для удаления точек на краях
                    sigma: 1.6           // Стандартное отклонение для гауссова размытия на первом слое
                ))
                using (var descriptors1 = new Mat())
                using (var descriptors2 = new Mat())
                {
                    // Descriptor rows follow keypoint indices, which lets match indices be mapped
                    // back to coordinates further down.
                    sift.DetectAndCompute(originalImage, null, out var keypoints1, descriptors1);
                    sift.DetectAndCompute(templateImage, null, out var keypoints2, descriptors2);

                    _logger.Log(operationId, $"Обнаружено ключевых точек: {keypoints1.Length} (изображение), {keypoints2.Length} (шаблон).", L.Trace);

                    if (keypoints1.Length < MIN_MATCH_COUNT || keypoints2.Length < MIN_MATCH_COUNT)
                    {
                        return new AlignmentResult { Success = false, Error = "Недостаточно ключевых точек" };
                    }

                    // Сравнение дескрипторов
                    // The setters of OpenCvSharp 4.13's IndexParams crash natively; the constructors set the same values.
                    var indexParams = new KDTreeIndexParams(5); // 5 или 10 — оптимально для SIFT
                    var searchParams = new SearchParams(50, 0, true); // 50 или 100 — баланс точности и скорости
                    var matcher = new FlannBasedMatcher(indexParams, searchParams);
                    // For each scan descriptor, KnnMatch returns its two nearest template
                    // descriptors, nearest first, searched in 5 randomized KD-trees with 50
                    // checks. The second neighbour exists only for the ratio test.
                    DMatch[][] matches = matcher.KnnMatch(descriptors1, descriptors2, 2);

                    // Применение теста Лоу для фильтрации совпадений
                    var goodMatches = new List<DMatch>();
                    foreach (var match in matches)
                    {
                        // Queries with fewer than two neighbours cannot be ratio-tested and are
                        // dropped.
                        if (match.Length == 2)
                        {
                            var firstMatch = match[0];
                            var secondMatch = match[1];

                            // A match is kept only if it is clearly better than the runner-up:
                            // distances 100 and 150 pass (100 < 105), while 100 and 140 fail (100
                            // is not below 98).
                            if (firstMatch.Distance < 0.7 * secondMatch.Distance)
                            {
                                goodMatches.Add(firstMatch);
                            }
                        }
                    }
                    _logger.Log(operationId, $"Найдено хороших совпадений: {goodMatches.Count}.", L.Trace);

                    if (goodMatches.Count < MIN_MATCH_COUNT)
                    {
                        return new AlignmentResult { Success = false, Error = "Недостаточно хороших совпадений" };
                    }

                    // Извлекаем координаты совпавших ключевых точек
                    Point2d[] pts1 = new Point2d[goodMatches.Count];
                    Point2d[] pts2 = new Point2d[goodMatches.Count];

                    for (int i = 0; i < goodMatches.Count; i++)
                    {
                        // QueryIdx indexes the scan's keypoints and TrainIdx the template's, so
                        // pts1[i] and pts2[i] form one corresponding pair.
                        pts1[i] = new Point2d(keypoints1[goodMatches[i].QueryIdx].Pt.X, keypoints1[goodMatches[i].QueryIdx].Pt.Y);
                        pts2[i] = new Point2d(keypoints2[goodMatches[i].TrainIdx].Pt.X, keypoints2[goodMatches[i].TrainIdx].Pt.Y);
                    }

                    // Находим гомографию с помощью RANSAC
                    var mask = new Mat(0, 0, MatType.CV_64FC1);
                    // RANSAC with a 2-pixel reprojection threshold, up to 5000 iterations and
                    // 0.995 confidence. H maps scan coordinates to template coordinates.
                    var H = Cv2.FindHomography(InputArray.Create(pts1), InputArray.Create(pts2), HomographyMethods.Ransac, 2, mask, 5000, 0.995); //Кол-во итераций и порог уверенности можно увеличить
                    AlignmentFunctions af = new AlignmentFunctions();
                    af.AnalyzeHomography(H, _logger, operationId);

                    // Проверка на корректность матрицы гомографии
                    double det = Cv2.Determinant(H);
                    // The determinant approximates how much the transform scales area, so a
                    // uniform scale s gives s². For example, 0.5 gives 0.25 and passes, while 40
                    // gives 1600 and is rejected, as is anything nearly singular.
                    if (Math.Abs(det) < 0.001 || Math.Abs(det) > 1000)
                    {
                        return new AlignmentResult { Success = false, Error = "Некорректная матрица гомографии" };
                    }

                    if (H.Empty() || H.Width != 3 || H.Height != 3)
                    {
                        return new AlignmentResult { Success = false, Error = $"Не удалось вычислить гомографию (H.Empty() || H.Width != 3 || H.Height != 3)" };
                    }
                    _logger.Log(operationId, $"Гомография вычислена.", L.Trace);

                    // Применение гомографии
                    using (var alignedImage = new Mat())
                    {
                        // The image is encoded inside the using block, before alignedImage is
                        // disposed.
                        Cv2.WarpPerspective(originalImage, alignedImage, H, templateImage.Size(), InterpolationFlags.Linear, BorderTypes.Constant, Scalar.White);

                        _logger.Log(operationId, $"Трансформация применена.", L.Trace);

                        stopwatch.Stop();
                        _logger.Log(operationId, $"Выравнивание по SIFT успешно завершено за {stopwatch.ElapsedMilliseconds} мс.", L.Information);

                        return new AlignmentResult { Success = true, ProcessedImage = alignedImage.EncodeImage(), AlignmentMethod = "SIFT" };
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the steps above, including from OpenCV, becomes a failed result
                // carrying its message instead of propagating.
                return new AlignmentResult { Success = false, Error = "Ошибка при выравнивании: " + ex.Message };
            }
        }
    }
}
