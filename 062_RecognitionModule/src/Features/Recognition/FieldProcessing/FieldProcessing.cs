/*
 * Turns each cropped field, in input order, into an intermediate result that holds the symbols
 * from the cell recognizer and, for some crop result modes, the field image encoded as bytes. The
 * list being built is passed to every recognizer call, so each call can see the results of fields
 * handled before it.
 */
using System;
using System.Collections.Generic;

using Microsoft.Extensions.Logging;

using RecognitionModule.Core.Configuration;
using RecognitionModule.Core.Enums;
using RecognitionModule.Core.Utilities;
using RecognitionModule.Features.Cropping.Models;
using RecognitionModule.Features.Recognition.CellProcessing;
using RecognitionModule.Features.Recognition.Models;

namespace RecognitionModule.Features.Recognition.FieldProcessing
{
    /// <summary>
    /// Обработка полей
    /// </summary>
    internal class FieldProcessing
    {
        internal List<IntermediateResultField> ProcessFields(List<CroppedField> croppedFields, CellProcessing.Recognition cellRecognition, Config cfg)
        {
            var intermediateTasks = new List<IntermediateResultField>();

            foreach (var field in croppedFields)
            {
                var task = new IntermediateResultField
                {
                    FieldName = field.FieldName,
                    Symbols = new List<IntermediateResultSymbol>(),
                    Image = null,
                    FieldType = field.FieldType,
                    RectangleField = field.RectImageToProcess
                };
                // At this call intermediateTasks holds only the earlier fields, because the
                // current task is added at the end of the loop.
                task.Symbols = cellRecognition.GetTaskSymbols(field, intermediateTasks, cfg);

                // Enum.Parse throws if the mode string names no CropResultModeEnum member. For any
                // mode other than the two below, Image stays null.
                var CropResultMode = (CropResultModeEnum)Enum.Parse(typeof(CropResultModeEnum), field.CropResultMode);

                if (CropResultMode == CropResultModeEnum.Default || CropResultMode == CropResultModeEnum.FieldAndCells)
                {
                    task.Image = Encoder.EncodeToBinaryImage(field.Image);
                }

                intermediateTasks.Add(task);
            }

            return intermediateTasks;
        }
    }
}
