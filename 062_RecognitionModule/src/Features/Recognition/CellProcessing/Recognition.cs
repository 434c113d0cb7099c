/*
 * Turns the cropped symbols of one field into intermediate recognition results. GetTaskSymbols
 * parses the field's crop mode, passes each CroppedSymbol to RecognizeSymbol and keeps only
 * non-null results, while RecognizeSymbol dispatches on the field type string. Cell and contour
 * symbols are classified through NeuralRecognition and ResultProcessing. Signatures and checkboxes
 * are labelled from the share of zero pixels. The two GetTaskSymbols overloads differ only in
 * passing an expected value on.
 */
using System;
using System.Collections.Generic;
using OpenCvSharp;
using RecognitionModule.Core.Configuration;
using RecognitionModule.Core.Enums;
using RecognitionModule.Core.Models;
using RecognitionModule.Core.Utilities;
using RecognitionModule.Features.Cropping.Models;
using RecognitionModule.Features.Recognition.Models;
using RecognitionModule.Features.Recognition.Neural;

namespace RecognitionModule.Features.Recognition.CellProcessing
{
    /// <summary>
    /// Класс отвечающий за обработку нарезанных изображений по ячейкам
    /// </summary>
    internal class Recognition
    {
        /// <summary>
        /// ONNX Runtime session supplied by the caller and used for every neural prediction.
        /// </summary>
        private readonly Microsoft.ML.OnnxRuntime.InferenceSession _session;

        /// <summary>
        /// Confidences given to uncertain and to clear signature decisions.
        /// </summary>
        private const float DoubtConf = 0.5f;
        private const float GoodConf = 0.9f;

        private readonly NeuralRecognition prediction = new NeuralRecognition();

        internal Recognition(Microsoft.ML.OnnxRuntime.InferenceSession session)
        {
            _session = session;
        }

        /// <summary>
        /// Функция отвечающая за получение промежуточных результатов
        /// </summary>
        internal List<IntermediateResultSymbol> GetTaskSymbols(CroppedField field, List<IntermediateResultField> tasks, Config config)
        {
            List<IntermediateResultSymbol> Result = new List<IntermediateResultSymbol>();

            // Enum.Parse throws on a mode name the enum does not define.
            var CropResultMode = (CropResultModeEnum)Enum.Parse(typeof(CropResultModeEnum), field.CropResultMode);
            // When true, each result carries an encoded image of its symbol.
            bool is_Cell = CropResultMode == CropResultModeEnum.Cells || CropResultMode == CropResultModeEnum.FieldAndCells;

            foreach (var item in field.CroppedSymbols)
            {
                IntermediateResultSymbol symbol = RecognizeSymbol(item, field, is_Cell, tasks, config);
                // Null marks an empty cell or an unhandled field type; such entries are dropped,
                // so the result can be shorter than CroppedSymbols.
                if (symbol != null)
                {
                    Result.Add(symbol);
                }
            }
            return Result;
        }

        internal List<IntermediateResultSymbol> GetTaskSymbols(
              CroppedField field
            , List<IntermediateResultField> tasks
            , Config config
            , string expectedValue)
        {
            List<IntermediateResultSymbol> Result = new List<IntermediateResultSymbol>();

            var CropResultMode = (CropResultModeEnum)Enum.Parse(typeof(CropResultModeEnum), field.CropResultMode);
            bool is_Cell = CropResultMode == CropResultModeEnum.Cells || CropResultMode == CropResultModeEnum.FieldAndCells;

            foreach (var item in field.CroppedSymbols)
            {
                IntermediateResultSymbol symbol = RecognizeSymbol(item, field, is_Cell, tasks, config, expectedValue);
                if (symbol != null)
                {
                    Result.Add(symbol);
                }
            }
            return Result;
        }

        private IntermediateResultSymbol RecognizeSymbol(
              CroppedSymbol item
            , CroppedField field
            , bool needCell
            , List<IntermediateResultField> tasks
            , Config config
            , string expectedValue = null)
        {
            IntermediateResultSymbol result = null;

            // Field types outside these four cases leave result null.
            switch ((FieldTypesEnum)Enum.Parse(typeof(FieldTypesEnum), field.FieldType))
            {
                case FieldTypesEnum.WithCells:
                case FieldTypesEnum.WithoutCells:
                    result = GetSymbolCells(item, field, needCell, tasks, config, expectedValue);
                    break;
                case FieldTypesEnum.Signature:
                    // Signatures and checkboxes get the whole field rectangle rather than the
                    // symbol's own.
                    result = GetSymbolSignature(item, needCell, field.RectImageToProcess);
                    break;
                case FieldTypesEnum.Checkbox:
                    result = GetSymbolCheckbox(item, needCell, field.RectImageToProcess);
                    break;
            }
            return result;
        }

        private IntermediateResultSymbol GetSymbolCells(
              CroppedSymbol item
            , CroppedField field
            , bool needCell
            , List<IntermediateResultField> tasks
            , Config config
            , string expectedValue = null)
        {
            if ((FieldTypesEnum)Enum.Parse(typeof(FieldTypesEnum), field.FieldType) == FieldTypesEnum.WithCells)
            {
                // The 5x5 median blur is written back into item.ImageToProcess, so the smoothed
                // image is also what goes to the network.
                Cv2.MedianBlur(item.ImageToProcess, item.ImageToProcess, 5);
                // Subtracting from 255 measures ink, so 25000 is about 98 fully black pixels.
                // Cells below that are treated as empty and return null; WithoutCells symbols skip
                // this check.
                if (Cv2.Sum(new Scalar(255) - item.ImageToProcess).Val0 < 25000)
                {
                    return null;
                }
            }

            // Maps the raw network output to a Prediction using the field, config, tasks and the
            // optional expected value.
            var symbol = ResultProcessing.NeuralResultProcessing(
                results: prediction.Predict(item.ImageToProcess, _session),
                field: field,
                config: config,
                tasks: tasks,
                EV: expectedValue);

            // The attached image is the wider verification crop, not the one sent to the network.
            return new IntermediateResultSymbol
            {
                Prediction = symbol,
                Order = item.Order,
                Image = needCell ? Encoder.EncodeToBinaryImage(item.ImageToVerify) : null,
                SymbolRectangle = item.RectImageToProcess
            };
        }

        private IntermediateResultSymbol GetSymbolSignature(CroppedSymbol item, bool needCell, System.Drawing.Rectangle symbolRectangle)
        {
            IntermediateResultSymbol Result = new IntermediateResultSymbol
            {
                Order = 1,
                Image = needCell ? Encoder.EncodeToBinaryImage(item.ImageToProcess) : null,
                SymbolRectangle = symbolRectangle
                
            };
            // Percentage is the share of zero pixels. Example: a 100x50 crop with 4800 non-zero
            // pixels gives 1 - 4800/5000 = 0.04, which yields label 1 with GoodConf.
            int nz = Cv2.CountNonZero(item.ImageToProcess);
            var rows = item.ImageToProcess.Height;
            var cols = item.ImageToProcess.Width;
            // For an empty crop total is 0 and Percentage becomes NaN, so every comparison fails
            // and the else branch gives label 0 with GoodConf.
            int total = rows * cols;
            float Percentage = 1 - (float)nz / total;

            // Bands from high to low: at least 0.3 is a doubtful 1, 0.02 to 0.3 a confident 1,
            // 0.01 to 0.02 a doubtful 0, and below 0.01 a confident 0.
            if (Percentage >= 0.3)
            {
                Result.Prediction = new Prediction
                {
                    Label = "1",
                    Confidence = DoubtConf
                };
            }
            else if (Percentage >= 0.02)
            {
                Result.Prediction = new Prediction
                {
                    Label = "1",
                    Confidence = GoodConf
                };
            }
            else if (Percentage >= 0.01)
            {
                Result.Prediction = new Prediction
                {
                    Label = "0",
                    Confidence = DoubtConf
                };
            }
            else
            {
                Result.Prediction = new Prediction
                {
                    Label = "0",
                    Confidence = GoodConf
                };
            }

            return Result;
        }
        /// <summary>
        /// Same scheme as GetSymbolSignature, with wider bands and literal confidences equal to
        /// DoubtConf and GoodConf.
        /// </summary>
        private IntermediateResultSymbol GetSymbolCheckbox(CroppedSymbol item, bool needCell, System.Drawing.Rectangle symbolRectangle)
        {
            IntermediateResultSymbol Result = new IntermediateResultSymbol
            {
                Order = 1,
                Image = needCell ? Encoder.EncodeToBinaryImage(item.ImageToProcess) : null,
                SymbolRectangle = symbolRectangle

            };
            int nz = Cv2.CountNonZero(item.ImageToProcess);
            var rows = item.ImageToProcess.Height;
            var cols = item.ImageToProcess.Width;
            int total = rows * cols;
            // Example: a 40x40 crop with 1120 non-zero pixels gives 1 - 1120/1600 = 0.3, so label
            // 1 with confidence 0.9.
            float Percentage = 1 - (float)nz / total;

            // At least 0.6 is a doubtful 1, 0.25 to 0.6 a confident 1, 0.1 to 0.25 a doubtful 0,
            // and below 0.1 a confident 0.
            if (Percentage >= 0.6)
            {
                Result.Prediction = new Prediction
                {
                    Label = "1",
                    Confidence = 0.5f
                };
            }
            else if (Percentage >= 0.25)
            {
                Result.Prediction = new Prediction
                {
                    Label = "1",
                    Confidence = 0.9f
                };
            }
            else if (Percentage >= 0.1)
            {
                Result.Prediction = new Prediction
                {
                    Label = "0",
                    Confidence = 0.5f
                };
            }
            else
            {
                Result.Prediction = new Prediction
                {
                    Label = "0",
                    Confidence = 0.9f
                };
            }

            return Result;
        }
    }
}
