/*
 * Turns an image into a black-and-white one with Otsu thresholding and, unless told otherwise,
 * paints small contour regions white before encoding the result. Binarize always reports success,
 * and ClearCells works on a clone so the thresholded input is left unchanged.
 */
using OpenCvSharp;
using RecognitionModule.Core.Utilities;
using System.Collections.Generic;
using System.Linq;
using RecognitionModule.Features.Binarization.Models;

namespace RecognitionModule.Features.Binarization
{
    internal class Binarization
    {
        /// <summary>
        /// Выполняет бинаризацию изображения.
        /// </summary>
        /// <param name="img">Входное изображение (Mat).</param>
        /// <param name="needCleanCells">Флаг, указывающий необходимость дополнительной обработки ячеек.</param>
        /// <returns>Объект BinarizationResult с результатом бинаризации.</returns>
        internal BinarizationResult Binarize(Mat img, bool needCleanCells = true)
        {
            using (Mat data = new Mat())
            {
                // With threshold 0 and the Otsu flag, OpenCV picks the threshold itself; pixels
                // above it become 255 and the rest 0. Otsu needs an 8-bit single-channel input.
                Cv2.Threshold(img, data, 0, 255, ThresholdTypes.Otsu);
        
                if ( ! needCleanCells)
                {
                    return new BinarizationResult
                    {
                        ProcessedImage = Encoder.EncodeToBinaryImage(data),
                        Success = true,
                        Error = null
                    };
                }

                using (Mat res = ClearCells(data))
                {
                    return new BinarizationResult
                    {
                        ProcessedImage = Encoder.EncodeToBinaryImage(res),
                        Success = true,
                        Error = null
                    };
                }
            }
        }

        /// <summary>
        /// Очищает ячейки от ненужных объектов, используя анализ контуров.
        /// </summary>
        /// <param name="img">Обработанное изображение</param>
        /// <returns>Изображение Mat с очищенными ячейками.</returns>
        private Mat ClearCells(Mat img)
        {
            using (Mat data = img.Clone())
            {
                Cv2.FindContours(data, out Point[][] pontos, out _, RetrievalModes.List, ContourApproximationModes.ApproxSimple);
                // List mode also returns inner contours, so both small white specks and small dark
                // holes with an area of 1 to 30 pixels are selected; zero-area contours such as
                // single pixels are not.
                var pontos_less_40 = pontos.Where(cnt =>
                {
                    double area = Cv2.ContourArea(cnt);
                    return area >= 1 && area <= 30;
                }).ToList();
                // Drawing the outlines and then filling them makes each selected region fully
                // white, border pixels included.
                Cv2.DrawContours(
                    image: data,
                    contours: pontos_less_40,
                    contourIdx: -1,
                    color: Scalar.White,
                    thickness: 0);
                Cv2.FillPoly(data, pontos_less_40, Scalar.White);
                // Cloned because data is disposed when the using block ends.
                return data.Clone();
            }
        }
    }
}
