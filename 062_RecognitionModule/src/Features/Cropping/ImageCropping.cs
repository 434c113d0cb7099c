/*
 * Crops every field listed in a config into a CroppedField. Each one holds its symbol crops from
 * CroppingMethods and its rectangle, plus a padded image of the whole field when the crop mode
 * asks for cells. Fields of type WithoutCells go through contour-based cropping, and every other
 * type is split into equal cells. The byte-array overload decodes the image, builds a Config from
 * the config string through RecognitionModule and then runs the Mat overload.
 */
using System;
using System.Collections.Generic;
using OpenCvSharp;
using RecognitionModule.Core.Configuration;
using RecognitionModule.Core.Enums;
using RecognitionModule.Core.Logging;
using RecognitionModule.Core.Models;
using RecognitionModule.Features.Cropping.Models;
using Point = OpenCvSharp.Point;

namespace RecognitionModule.Features.Cropping
{
    public class ImageCropping
    {
        /// <summary>
        /// Margins in pixels around a field image: 10 on the left and right, 15 on the top and
        /// bottom.
        /// </summary>
        internal static readonly int VerifyIndentX = 10;
        internal static readonly int VerifyIndentY = 15;
        
        private readonly CroppingMethods croppingMethods = new CroppingMethods();

        internal List<CroppedField> Crop(Mat img, Config config, Guid operationId, InternalLogger _logger)
        {
            List<CroppedField> Result = new List<CroppedField>();

            foreach (var field in config.Fields)
            {
                // Cells and FieldAndCells both ask for the whole-field image besides the symbols.
                bool is_Cell = field.CropResultMode == CropResultModeEnum.Cells || field.CropResultMode == CropResultModeEnum.FieldAndCells;
                if (field.Type == FieldTypesEnum.WithoutCells)
                {
                    List<CroppedSymbol> res_withoutCells = croppingMethods.CropWithoutCells(img, field, config, operationId, _logger);

                    CroppedField temp;

                    temp = new CroppedField
                    {
                        CroppedSymbols = res_withoutCells,
                        FieldType = field.Type.ToString(),
                        FieldName = field.Name,
                        ExpectedValues = field.ExpectedValues,
                        CropResultMode = field.CropResultMode.ToString(),
                        Image = null,
                        RectImageToProcess = new System.Drawing.Rectangle(
                            new System.Drawing.Point { X = field.StartPositionX, Y = field.StartPositionY },
                            new System.Drawing.Size { Height = field.EndPositionY - field.StartPositionY, Width = field.EndPositionX - field.StartPositionX })
                    };


                    if (is_Cell)
                    {
                        // The padded field image uses raw config coordinates, not scaled to the
                        // image size, and must lie inside img.
                        temp.Image = CroppingField(
                                    img,
                                    new Point { X = field.StartPositionX - VerifyIndentX, Y = field.StartPositionY - VerifyIndentY },
                                    new Point { X = field.EndPositionX + VerifyIndentX, Y = field.EndPositionY + VerifyIndentY });
                    }

                    Result.Add(temp);
                }
                else
                {
                    List<CroppedSymbol> res_withCells = croppingMethods.CropWithCells(img, field, config, operationId, _logger);

                    // The rectangle spans all cells and the gaps between them. For cells 30 wide,
                    // 10 cells and gap 5, its width is 30 * 10 + 5 * 9 = 345.
                    CroppedField temp = new CroppedField
                    {
                        CroppedSymbols = res_withCells,
                        FieldType = field.Type.ToString(),
                        FieldName = field.Name,
                        ExpectedValues = field.ExpectedValues,
                        CropResultMode = field.CropResultMode.ToString(),
                        Image = null,
                        RectImageToProcess = new System.Drawing.Rectangle(
                            field.StartPositionX,
                            field.StartPositionY,
                            (field.EndPositionX - field.StartPositionX) * field.CellsCount + (field.CellsGap) * (field.CellsCount - 1),
                            field.EndPositionY - field.StartPositionY)

                    };


                    if (is_Cell)
                    {
                        temp.Image = CroppingFieldWithGap(
                                     img,
                                     new Point { X = field.StartPositionX, Y = field.StartPositionY },
                                     new Point { X = field.EndPositionX, Y = field.EndPositionY },
                                     field.CellsGap,
                                     field.CellsCount);
                    }

                    Result.Add(temp);
                }
            }

            return Result;

        }

        /// <summary>
        /// Point is a struct, so changing EndPoint.X alters only this method's copy. With start
        /// 100, end 130, gap 5 and 10 cells, the new end is (30 + 5) * 10 + 100 - 5 = 445, which is
        /// the start plus the 345-pixel span. The rectangle then adds the VerifyIndent margins.
        /// </summary>
        internal Mat CroppingFieldWithGap(Mat Img, Point StartPoint, Point EndPoint, int Gap = 0, int Cells = 1)
        {
            EndPoint.X = (EndPoint.X - StartPoint.X + Gap) * Cells + StartPoint.X - Gap;

            OpenCvSharp.Rect rect = new Rect(
                StartPoint.X - VerifyIndentX,
                StartPoint.Y - VerifyIndentY,
                EndPoint.X + VerifyIndentX - (StartPoint.X - VerifyIndentX),
                EndPoint.Y + VerifyIndentY - (StartPoint.Y - VerifyIndentY));
            // GetRectedMat already returns a copy; the extra clone is what survives disposal of
            // data.
            using (Mat data = Helpers.GetRectedMat(Img, rect))
            {
                return data.Clone();
            }
        }

        /// <summary>
        /// Takes the region between the two corner points as given, with no margin; callers add
        /// margins to the points themselves.
        /// </summary>
        internal Mat CroppingField(Mat Img, Point StartPoint, Point EndPoint)
        {
            OpenCvSharp.Rect rect = new Rect(StartPoint.X,
                StartPoint.Y,
                EndPoint.X - StartPoint.X,
                EndPoint.Y - StartPoint.Y);
            using (Mat data = Helpers.GetRectedMat(Img, rect))
            {
                return data.Clone();
            }
        }

        public List<CroppedField> Crop(byte[] img, string config, System.Guid operationId, InternalLogger _logger)
        {
            // Unchanged keeps the stored channels and depth instead of converting to color or
            // grayscale.
            using(OpenCvSharp.Mat o_data = Cv2.ImDecode(img, OpenCvSharp.ImreadModes.Unchanged))
            {
                Core.Logging.Models.LoggerSettings loggerSettings = new Core.Logging.Models.LoggerSettings();
                // A separate RecognitionModule, with SIFT alignment enabled and default logger
                // settings, is created here just to parse the config string.
                Config _config = new RecognitionModule(new RecognitionSettings { UseSiftAlignment = true, LoggerSettings = loggerSettings }).GetConfig(config);
                // The decoded image is cloned before it is passed on, and the clone is released
                // once cropping is done.
                using (OpenCvSharp.Mat o_clone = o_data.Clone())
                {
                    // Every Mat in the returned fields is a copy, so the results stay usable after
                    // o_clone and o_data are disposed.
                    return this.Crop(o_clone, _config, operationId, _logger);
                }
            }
        }
    }
}
