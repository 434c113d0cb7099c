/*
 * Cuts one form field into per-symbol images in two ways. CropWithCells scales the field's
 * template coordinates to the image size and places a fixed number of equal cells, each with a
 * tight crop and a wider verification crop. CropWithoutCells works in unscaled pixel coordinates,
 * finds dark blobs inside an inset field box and returns them left to right with small ones
 * dropped. Every returned Mat is a copy made by Helpers.GetRectedMat.
 */
using Microsoft.Extensions.Logging;
using OpenCvSharp;
using RecognitionModule.Core.Configuration;
using RecognitionModule.Core.Enums;
using RecognitionModule.Core.Logging;
using RecognitionModule.Core.Models;
using RecognitionModule.Features.Cropping.Models;
using RecognitionModule.Features.Recognition.CellProcessing;
using System;
using System.Collections.Generic;
using System.Linq;
using Point = OpenCvSharp.Point;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace RecognitionModule.Features.Cropping
{
    internal class CroppingMethods
    {

        /// <summary>
        /// Extra margin in pixels added on each side of a cell to build its verification crop.
        /// </summary>
        private static readonly int VerifyIndentX = 10;
        private static readonly int VerifyIndentY = 15;

        internal List<CroppedSymbol> CropWithCells(Mat img, ConfigField field, Config config, Guid operationId, InternalLogger _logger)
        {
            _logger.Log(operationId, $"Нарезка поля '{field.Name}' по ячейкам. Ожидается {field.CellsCount} ячеек.", LogLevel.Trace);


            List<CroppedSymbol> Result = new List<CroppedSymbol>();

            // For WithCells this widens each cell crop by 4 pixels per side; for any other type
            // the crop shrinks by 6 pixels per side.
            int VerifyIndent = (int)field.Type == (int)FieldTypesEnum.WithCells ? 4 : -6;
            // Field coordinates are in config.Width by config.Height units and become fractions
            // here. Example: config width 1000, start 100, end 130, gap 5 and an image 2000 wide
            // give startX 200, lenX 60, gapX 10 and a step of 70 per cell.
            double sx = (double)field.StartPositionX / config.Width;
            double sy = (double)field.StartPositionY / config.Height;
            double x = ((double)field.EndPositionX - field.StartPositionX) / config.Width;
            double y = ((double)field.EndPositionY - field.StartPositionY) / config.Height;
            double gap = (double)field.CellsGap / config.Width;

            double startX = sx * img.Width;
            double startY = sy * img.Height;
            double lenX = x * img.Width;
            double lenY = y * img.Height;
            double gapX = gap * img.Width;
            double globalGap = lenX + gapX;

            for (int i = 0; i < field.CellsCount; i++)
            {
                // Continuing the example with indent 4, cell i = 2 starts at 200 + 140 - 4 = 336
                // and is 68 pixels wide. Every rectangle must lie inside img.
                double stX = startX + i * globalGap - VerifyIndent;
                double stY = startY - VerifyIndent;
                double enX = stX + lenX + 2 * VerifyIndent;
                double enY = stY + lenY + 2 * VerifyIndent;

                var rect = new OpenCvSharp.Rect((int)Math.Round(stX), (int)Math.Round(stY), (int)Math.Round(enX - stX), (int)Math.Round(enY - stY));
                Mat data = Helpers.GetRectedMat(img, rect);

                // Extends the cell rectangle by VerifyIndentX on the left and right and by
                // VerifyIndentY on the top and bottom.
                var rect2 = new OpenCvSharp.Rect((int)Math.Round(stX - VerifyIndentX),
                    (int)Math.Round(stY - VerifyIndentY),
                    (int)Math.Round(enX + VerifyIndentX - (stX - VerifyIndentX)),
                    (int)Math.Round(enY + VerifyIndentY - (stY - VerifyIndentY)));
                Mat verify = Helpers.GetRectedMat(img, rect2);

                // Order is 1-based here, unlike in CropWithoutCells.
                Result.Add(new CroppedSymbol
                {
                    ImageToProcess = data,
                    RectImageToProcess = new System.Drawing.Rectangle
                    { X = rect.X, Y = rect.Y, Height = rect.Height, Width = rect.Width },
                    Order = i + 1,
                    ImageToVerify = verify
                });
            }
            return Result;
        }

        internal List<CroppedSymbol> CropWithoutCells(Mat img, ConfigField field, Config config, Guid operationId, InternalLogger _logger)
        {
            _logger.Log(operationId, "Нарезка поля '" + field.Name + "' по контурам символов.", LogLevel.Trace);
            

            List<CroppedSymbol> Result = new List<CroppedSymbol>();

            Mat temp_img;
            // The inset removes 3 pixels on the left and top and 7 on the right and bottom of the
            // field box.
            temp_img = img[new Rect(
                                field.StartPositionX + 3,
                                field.StartPositionY + 3,
                                field.EndPositionX - field.StartPositionX - 10,
                                field.EndPositionY - field.StartPositionY - 10)];

            Mat new_img = new Mat();
            // With threshold 0 and BinaryInv, only pixels equal to 0 become 255, so dark ink in a
            // binarized image becomes the foreground that FindContours traces.
            Cv2.Threshold(temp_img, new_img, 0, 255, ThresholdTypes.BinaryInv);
            HierarchyIndex[] heirs;
            Cv2.FindContours(new_img, out Point[][] points, out heirs, RetrievalModes.External, ContourApproximationModes.ApproxNone);
            new_img.Dispose();
            
            _logger.Log(operationId, $"Поле '{field.Name}': найдено {points.Length} первоначальных контуров.", LogLevel.Trace);

            // Symbol crops are cut from this clone of the inset region, so they keep the original
            // polarity and own their pixels.
            Mat cpy = temp_img.Clone();
            List<(int, int, Mat, OpenCvSharp.Rect)> BoundRects = new List<(int, int, Mat, Rect)>();

            for (int contoursIndex = 0; contoursIndex < points.Length; contoursIndex++)
            {
                OpenCvSharp.Rect val = Cv2.BoundingRect(points[contoursIndex]);
                if (heirs[contoursIndex].Parent == -1)
                {
                    (int, int, Mat, OpenCvSharp.Rect) element = (val.X, val.Width, Helpers.GetRectedMat(cpy, val), val);
                    BoundRects.Add(element);
                }
            }

            // Sorting by bounding-box X puts symbols in left-to-right order.
            BoundRects = BoundRects.OrderBy(x => x.Item1).ToList();

            int kol = 0;
            for (int k = 0; k < BoundRects.Count; k++)
            {
                // Blobs narrower or shorter than 10 pixels are skipped and use no Order number, so
                // kept symbols are numbered 0, 1, 2 without gaps. Their rectangles are relative to
                // the inset region, and ImageToVerify stays unset.
                if (BoundRects[k].Item3.Width < 10 || BoundRects[k].Item3.Height < 10)
                {
                    _logger.Log(operationId, $"Поле '{field.Name}': контур отброшен из-за малого размера ({BoundRects[k].Item3.Width}x{BoundRects[k].Item3.Height}).", LogLevel.Trace);
                    continue;
                }
                Result.Add(new CroppedSymbol
                {
                    ImageToProcess = BoundRects[k].Item3,
                    Order = kol,
                    RectImageToProcess = new System.Drawing.Rectangle
                    { X = BoundRects[k].Item4.X, Y = BoundRects[k].Item4.Y, Height = BoundRects[k].Item4.Height, Width = BoundRects[k].Item4.Width }
                });
                kol++;
            }

            _logger.Log(operationId, $"Поле '{field.Name}': после фильтрации получено {Result.Count} символов.", LogLevel.Debug);

            return Result;
        }
    }
}
