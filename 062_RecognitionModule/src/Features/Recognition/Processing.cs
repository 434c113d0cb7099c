/*
 * Turns an aligned form image into a RecognitionResult. When the config lists fields,
 * ImageCropping cuts them out and FieldProcessing predicts each cell through the shared
 * CellProcessing.Recognition. PostProcessing may then rebuild the DocumentNumber and
 * DocumentSeries fields from the crops and the first-pass results. Each field is mapped to a
 * RecognizeField whose symbols are sorted by Order. The preview, the fragments and an encoded copy
 * of the image are attached in every case, even when no fields are configured.
 */
using System.Linq;
using Microsoft.ML.OnnxRuntime;
using OpenCvSharp;
using RecognitionModule.Core.Configuration;
using RecognitionModule.Core.Logging;
using RecognitionModule.Core.Utilities;
using RecognitionModule.Extensions;
using RecognitionModule.Features.Cropping;
using RecognitionModule.Features.Recognition.CellProcessing;
using RecognitionModule.Features.Recognition.FieldProcessing;
using RecognitionModule.Features.Recognition.FragnmentProcessing;
using RecognitionModule.Features.Recognition.Models;
using RecognitionModule.Features.Recognition.Neural;

namespace RecognitionModule.Features.Recognition;

internal class Processing
{
    /// <summary>
    /// Used both for cutting out fields and, through FragmentImageProcessing, for building
    /// fragments.
    /// </summary>
    private readonly ImageCropping imageCropping = new();
    private readonly NeuralRecognition prediction = new();
    private readonly CellProcessing.Recognition cellRecognition;
    private readonly InferenceSession inferenceSession;
    private readonly PostProcessing fieldPostProcessing;
    private readonly InternalLogger _logger;

    /// <summary>
    /// cellRecognition must be built before fieldPostProcessing, which receives it, so both run
    /// their predictions on the same InferenceSession.
    /// </summary>
    internal Processing(InferenceSession _session, InternalLogger logger)
    {
        inferenceSession = _session;
        _logger = logger;
        cellRecognition = new CellProcessing.Recognition(inferenceSession);
        fieldPostProcessing = new PostProcessing(cellRecognition);
    }
   
    /// <summary>
    /// Success is set to true whenever the method returns. A null or empty cfg.Fields only leaves
    /// Fields empty; it does not turn the result into an error.
    /// </summary>
    internal RecognitionResult Recognize(Mat processedImage, Config cfg, string blankType, Guid operationId)
    {
        _logger.Log(operationId, $"Начало распознавания полей для бланка '{blankType}'.", Microsoft.Extensions.Logging.LogLevel.Debug);
        var result = new RecognitionResult()
        {
            Fields = new List<RecognizeField>(),
            ProcessedImage = Array.Empty<byte>(),
            PreviewImage = Array.Empty<byte>(),
            BlankType = blankType
        };

        // Создаём массив распознанных полей
        List<RecognizeField> recogfields = new();
        // Если поля есть, то работаем с ними. Если нет - то возвращаем пустые результаты и information
        if (cfg.Fields?.Count > 0)
        {
            _logger.Log(operationId, $"Нарезка полей: найдено {cfg.Fields.Count} полей в конфигурации.", Microsoft.Extensions.Logging.LogLevel.Trace);
            // Вырезаем поля из изображения
            var croppedFields = imageCropping.Crop(processedImage, cfg, operationId, _logger);
            _logger.Log(operationId, $"Фактически нарезано {croppedFields.Count} изображений полей.", Microsoft.Extensions.Logging.LogLevel.Debug);

            // Получение символов с помощью нейронных сетей
            var resultFields = new FieldProcessing.FieldProcessing()
                .ProcessFields(croppedFields, cellRecognition, cfg);

            // Постобработка document number и document series
            var beforedocnum = resultFields.Where(t => t.FieldName == "DocumentNumber").FirstOrDefault();
            // The original fields are fetched before post-processing so that Replace can find them
            // in resultFields. Either one stays null when the config has no field of that name.
            var beforedocser = resultFields.Where(t => t.FieldName == "DocumentSeries").FirstOrDefault();

            // Постобработка
            (var replDocNum, var replDocSer) = fieldPostProcessing.DocumentSeriesAndNumberPostProcess(croppedFields, resultFields, cfg);

            // Если доп. символы нашли, то заменяем это поле в resultFields
            if (replDocNum != null)
            {
                // A null return means post-processing kept the first-pass field, so resultFields
                // is left as it is.
                _logger.Log(operationId, $"Поле 'Номер документа' было скорректировано постобработкой.", Microsoft.Extensions.Logging.LogLevel.Trace);
                resultFields.Replace(beforedocnum, replDocNum);
            }
            if (replDocSer != null)
            {
                _logger.Log(operationId, $"Поле 'Серия документа' была скорректирована постобработкой.", Microsoft.Extensions.Logging.LogLevel.Trace);
                resultFields.Replace(beforedocser, replDocSer);
            }

            // Переводим в Recognize
            foreach (var field in resultFields)
            {
                List<RecognizeSymbol> newSymbols = new();
                foreach (var symbol in field.Symbols)
                {
                    // Value is the predicted label converted to a char, and Prob is its
                    // confidence. Order, image and rectangle are carried over unchanged.
                    newSymbols.Add(new RecognizeSymbol()
                    {
                        Value = Convert.ToChar(symbol.Prediction.Label),
                        Prob = symbol.Prediction.Confidence,
                        Order = symbol.Order,
                        Image = symbol.Image,
                        Rectangle = symbol.SymbolRectangle
                    });
                }

                // Symbols are sorted by Order here, so the output does not depend on the order in
                // which the cells were processed.
                var recField = new RecognizeField()
                {
                    Name = field.FieldName,
                    Symbols = newSymbols.OrderBy(c => c.Order).ToList(),
                    Image = field.Image,
                    Type = field.FieldType,
                    Rectangle = field.RectangleField
                };
                recogfields.Add(recField);
            }
        }

        result.Fields = recogfields;
        // The preview and the fragments are built from the whole processed image and cfg, not from
        // the field crops.
        result.PreviewImage = PreviewImageProcessing.GetPreviewImage(processedImage, cfg);
        result.Fragments = FragmentImageProcessing.GetFragments(processedImage, cfg, imageCropping);
        result.Success = true;
        result.Error = null;
        result.ProcessedImage = Core.Utilities.Encoder.EncodeToBinaryImage(processedImage, 3);
        
        // Fragments may be null, in which case the log reports zero fragments.
        _logger.Log(operationId, $"Распознавание завершено. Обработано {result.Fields.Count} полей. Нарезано фрагментов: {result.Fragments?.Count ?? 0}.", Microsoft.Extensions.Logging.LogLevel.Information);
        return result;
    }
}
