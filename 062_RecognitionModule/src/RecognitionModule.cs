/*
 * Recognizes scanned blanks using resources found at construction under a "settings" folder next
 * to the executing assembly: the newest ONNX model file path, every JSON blank configuration and
 * every template image, keyed by file name. FullRecognize, Recognize and Align first check that
 * the blank type has both a config and a template, validate the config, decode the input bytes
 * with OpenCV, then run alignment, binarization or the Processing recognizer. Recognition opens a
 * fresh InferenceSession from the stored model path on each call and disposes it afterwards.
 * Validation and alignment failures come back as result objects with Success false and an Error
 * text, logged under the operation identifier.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using Microsoft.Extensions.Logging;
using Microsoft.ML.OnnxRuntime;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using OpenCvSharp;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

using RecognitionModule.Core.Configuration;
using RecognitionModule.Core.Configuration.Convertors;
using RecognitionModule.Core.Extensions;
using RecognitionModule.Core.Logging;
using RecognitionModule.Core.Logging.Models;
using RecognitionModule.Core.Models;
using RecognitionModule.Core.Utilities;
using RecognitionModule.Features.Alignment;
using RecognitionModule.Features.Alignment.Models;
using RecognitionModule.Features.Binarization;
using RecognitionModule.Features.Binarization.Models;
using RecognitionModule.Features.Recognition;
using RecognitionModule.Features.Recognition.Models;
using RecognitionModule.Features.Utilities.Coordinates.Models;
using RecognitionModule.Features.Validation;

namespace RecognitionModule
{
    /// <summary>Модуль распознавания отсканированных бланков</summary>
    public class RecognitionModule
    {
        /// <summary>Список всех конфигураций бланков</summary>
        internal readonly Dictionary<string, Config> _configList = new Dictionary<string, Config>();

        /// <summary>Список всех шаблонов бланков</summary>
        internal readonly Dictionary<string, byte[]> _templateList = new Dictionary<string, byte[]>();

        /// <summary>Инстанс логгера</summary>
        private readonly InternalLogger _logger;

        /// <summary>Настройки распознавания</summary>
        private readonly RecognitionSettings _settings;

        /// <summary>Путь до модели нейросети</summary>
        private readonly string _modelPath;

        /// <summary>Путь до всех файлов конфигураций</summary>
        private readonly string _configurationPath;

        /// <summary>
        /// The logger is created first because LoadModel, GetConfigs and GetTemplates all log
        /// through it, and each throws when its files are absent, so construction fails instead of
        /// producing a module with empty dictionaries.
        /// </summary>
        public RecognitionModule(RecognitionSettings settings)
        {
            _settings = settings;
            _logger = new InternalLogger(_settings.LoggerSettings);
            // Resource folders are resolved from the assembly's own directory rather than the
            // process working directory.
            var LibraryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            _configurationPath = Path.Combine(LibraryPath, "settings", "configuration");
            // Only the model file path is stored here; each recognition call builds its own
            // session from it.
            _modelPath = LoadModel(LibraryPath);
            // Config and template keys both come from file names, which is what lets
            // BlankTypeValidation pair them by the same string.
            _configList = GetConfigs(_configurationPath);
            _templateList = GetTemplates(_configurationPath);
            _logger.LogSystemEvent("Запущен модуль распознавания");
            // The version text is taken from AssemblyInformationalVersionAttribute; First throws
            // InvalidOperationException if the assembly carries no such attribute.
            _logger.LogSystemEvent(string.Format("Версия: {0}",
                Assembly.GetAssembly(typeof(RecognitionModule)).GetCustomAttributesData()
                    .Where(x => x.AttributeType == typeof(AssemblyInformationalVersionAttribute))
                    .Select(x => x.ConstructorArguments[0].Value)
                    .First()));
        }

        /// <summary>Полная процедура распознавания</summary>
        /// <param name="operationId">Идентификатор операции</param>
        /// <param name="sourceImage">Исходное изображение</param>
        /// <param name="blankType">Тип бланка</param>
        /// <returns>Результат распознавания</returns>
        public RecognitionResult FullRecognize(Guid operationId, byte[] sourceImage, string blankType)
        {
            // The raw source bytes are handed to the logger together with the message.
            _logger.Log(operationId, "Начало полной процедуры распознавания для бланка " + blankType, sourceImage, LogLevel.Debug);
            // Pre-filled so that every early return carries an empty field list and empty image
            // arrays rather than nulls.
            var result = new RecognitionResult
            {
                Fields = new List<RecognizeField>(),
                ProcessedImage = Array.Empty<byte>(),
                PreviewImage = Array.Empty<byte>(),
                BlankType = blankType,
                OperationId = operationId
            };

            // Валидация типа бланка
            var blankTypeValidationResult = BlankTypeValidation.Validate(blankType, _configList, _templateList);
            // This check must stay ahead of the dictionary indexers below, which throw
            // KeyNotFoundException for an unknown type.
            if (!blankTypeValidationResult.Success)
            {
                result.Success = false;
                var errorMessage = "Ошибка валидации типа бланка: " + blankTypeValidationResult.Error;
                result.Error = errorMessage;
                _logger.Log(operationId, errorMessage, LogLevel.Error);
                return result;
            }

            var config = _configList[blankType];
            var template = _templateList[blankType];

            // Валидация конфигурации бланка
            var configValidationResult = ConfigValidation.Validate(config);
            if (!configValidationResult.Success)
            {
                result.Success = false;
                var errorMessage = $"Ошибка валидации конфигурации для бланка \'{blankType}\': {configValidationResult.Error}";
                result.Error = errorMessage;
                _logger.Log(operationId, errorMessage, LogLevel.Error);
                return result;
            }

            // Загрузка исходного изображения
            using (var sourceImageMat = Cv2.ImDecode(sourceImage, ImreadModes.Unchanged))
            {
                // Unchanged mode keeps the image's original channels and depth, whereas Recognize
                // and Align decode in grayscale.
                _logger.Log(operationId, $"Анализ исходного изображения: {sourceImageMat.AnalyzeImage()}", LogLevel.Trace);

                // Выравнивания
                var imageAlignment = new ImageAlignment(_logger);
                // Aligns the scan against the stored template for this type; the SIFT choice from
                // settings is passed through to ImageAlignment.
                var PreAlignmentImageResult = imageAlignment.Align(
                    sourceImageMat,
                    template,
                    config,
                    operationId,
                    _settings.UseSiftAlignment);
                // On alignment failure the source is still binarized, so the caller receives a
                // processed image alongside the alignment error; the ratio and method are not
                // copied into this result.
                if (!PreAlignmentImageResult.Success)
                {
                    // Empty holds the binarization result of the unaligned source, used only for
                    // its ProcessedImage.
                    var Empty = new Binarization().Binarize(sourceImageMat, true);
                    result.Success = false;
                    result.Error = PreAlignmentImageResult.Error;
                    result.ProcessedImage = Empty.ProcessedImage;
                    return result;
                }

                // The session is disposed when this block ends, on both the success and error
                // return.
                using (var Session = new InferenceSession(_modelPath))
                {
                    //Декодируем
                    var DecodedImage = Cv2.ImDecode(
                        PreAlignmentImageResult.ProcessedImage,
                        ImreadModes.Unchanged);

                    //Побинаризуем
                    var decodedBin = new Binarization().Binarize(DecodedImage, true).ProcessedImage;
                    // The aligned Mat is released as soon as it has been binarized; only the
                    // binarized bytes continue.
                    DecodedImage.Dispose();
                    // Binarize returns encoded bytes, so they are decoded once more into a Mat for
                    // Processing.
                    var TotestInAlign = decodedBin.DecodeByteImage(ImreadModes.Unchanged);
                    
                    // Собственно, распознавание
                    var resultProc = new Processing(Session, _logger).Recognize(
                        TotestInAlign,
                        config,
                        blankType,
                        operationId);
                    // Released right after recognition; nothing below reads the Mat.
                    TotestInAlign.Dispose();
                    // Processing works on the already aligned image, so the alignment ratio and
                    // method are copied onto its result from the alignment step.
                    resultProc.AlignmentRatio = PreAlignmentImageResult.AlignmentRatio;
                    resultProc.AlignmentMethod = PreAlignmentImageResult.AlignmentMethod;

                    // Both outcomes return resultProc; only the log level and message differ.
                    if (resultProc.Success)
                        _logger.Log(operationId,
                            "Полная процедура распознавания успешно завершена. " +
                            $"Найдено полей: {resultProc.Fields.Count}. " +
                            "Метод выравнивания: " + resultProc.AlignmentMethod + ", " +
                            $"коэффициент: {resultProc.AlignmentRatio:F2}.");
                    else
                        _logger.Log(operationId,
                            "Полная процедура распознавания завершилась с ошибкой на этапе 'Processing': "
                            + resultProc.Error, LogLevel.Error);

                    return resultProc;
                }
            }
        }
        
        /// <summary> Процедура распознавания </summary>
        /// <param name="operationId">Идентификатор операции</param>
        /// <param name="sourceImage">Исходное изображение</param>
        /// <param name="blankType">Тип бланка</param>
        /// <returns>Результат распознавания</returns>
        public RecognitionResult Recognize(Guid operationId, byte[] sourceImage, string blankType)
        {
            // Recognizes an image taken to be already aligned: no alignment or binarization runs
            // on this path.
            _logger.Log(operationId, $"Начало процедуры распознавания (без выравнивания) для бланка \'{blankType}\'.", LogLevel.Debug);

            // AlignmentRatio -1 marks that no alignment was done; unlike FullRecognize,
            // OperationId is not set on this pre-filled result.
            var result = new RecognitionResult
            {
                Fields = new List<RecognizeField>(),
                ProcessedImage = Array.Empty<byte>(),
                PreviewImage = Array.Empty<byte>(),
                BlankType = blankType,
                AlignmentRatio = -1
            };

            // Валидация типа бланка
            var blankTypeValidationResult = BlankTypeValidation.Validate(blankType, _configList, _templateList);
            // The shared validation still requires a template for the type even though this method
            // never reads it.
            if (!blankTypeValidationResult.Success)
            {
                result.Success = false;
                var errorMessage = "Ошибка валидации типа бланка: " + blankTypeValidationResult.Error;
                result.Error = errorMessage;
                _logger.Log(operationId, errorMessage, LogLevel.Error);
                return result;
            }

            // Safe to index here only because the validation above confirmed the key exists.
            var config = _configList[blankType];

            // Валидация конфигурации бланка
            var configValidationResult = ConfigValidation.Validate(config);
            // A present config can still fail content checks, which stop the call before any image
            // is decoded.
            if (!configValidationResult.Success)
            {
                result.Success = false;
                var errorMessage = $"Ошибка валидации конфигурации для бланка \'{blankType}\': {configValidationResult.Error}";
                result.Error = errorMessage;
                _logger.Log(operationId, errorMessage, LogLevel.Error);
                return result;
            }

            // Загрузка исходного изображения
            using (var sourceImageMat = Cv2.ImDecode(sourceImage, ImreadModes.Grayscale))
            {
                // Валидация изображения
                var imageValidationResult = ImageValidation.Validate(sourceImageMat, config);
                // Image checks against the config run before the model session is created, so a
                // rejected image never loads the model.
                if (!imageValidationResult.Success)
                {
                    result.Success = false;
                    result.Error = imageValidationResult.Error;
                    _logger.Log(operationId, $"Произошла ошибка во время валидации: {result.Error}", LogLevel.Error);
                    return result;
                }

                // Only session creation and recognition are wrapped; any exception there becomes a
                // generic error for the caller while the full exception text goes to the log.
                try
                {
                    // Попытка распознать
                    using (var session = new InferenceSession(_modelPath))
                    {
                        var recognizeResult = new Processing(session, _logger)
                            .Recognize(sourceImageMat, config, blankType, operationId);

                        // The result from Processing is returned as is, so the pre-filled result
                        // above is used only on the failure paths.
                        return recognizeResult;
                    }
                }
                catch (Exception ex)
                {
                    // Leaves the pre-filled result's empty arrays and AlignmentRatio -1 in place
                    // and marks it failed.
                    result.Success = false;
                    result.Error = "Внутренняя ошибка при распознавании.";
                    _logger.Log(operationId, $"Непредвиденная ошибка в процессе распознавания: {ex}", LogLevel.Error);
                    return result;
                }
            }
        }
        
        /// <summary>Процедура выравнивания</summary>
        /// <param name="operationId">Идентификатор операции</param>
        /// <param name="sourceImage">Исходное изображение</param>
        /// <param name="blankType">Тип бланка</param>
        /// <returns>Результат выравнивания</returns>
        public AlignmentResult Align(Guid operationId, byte[] sourceImage, string blankType)
        {
            // Logs the incoming image bytes with the start message, as FullRecognize does.
            _logger.Log(operationId, $"Начало процедуры выравнивания для бланка \'{blankType}\'.", sourceImage, LogLevel.Debug);
            // Returned only on validation failures; the main path replaces it with
            // ImageAlignment's result.
            var result = new AlignmentResult();

            // Валидация типа бланка
            var blankTypeValidationResult = BlankTypeValidation.Validate(blankType, _configList, _templateList);
            if (!blankTypeValidationResult.Success)
            {
                result.Success = false;
                var errorMessage = "Ошибка валидации типа бланка: " + blankTypeValidationResult.Error;
                result.Error = errorMessage;
                _logger.Log(operationId, errorMessage, LogLevel.Error);
                return result;
            }

            var config = _configList[blankType];
            // The template bytes are passed to ImageAlignment undecoded.
            var template = _templateList[blankType];

            // Валидация конфигурации бланка
            var configValidationResult = ConfigValidation.Validate(config);
            if (!configValidationResult.Success)
            {
                result.Success = false;
                var errorMessage = $"Ошибка валидации конфигурации для бланка \'{blankType}\': {configValidationResult.Error}";
                result.Error = errorMessage;
                _logger.Log(operationId, errorMessage, LogLevel.Error);
                return result;
            }

            // Загрузка исходного изображения
            using (var sourceImageMat = Cv2.ImDecode(sourceImage, ImreadModes.Grayscale))
            {
                // Trace-level analysis of the grayscale-decoded image, written before alignment
                // starts.
                _logger.Log(operationId,
                    $"Анализ изображения для выравнивания: {sourceImageMat.AnalyzeImage()}", LogLevel.Trace);

                // Выравнивания
                var imageAlignment = new ImageAlignment(_logger);
                // Everything in the result, including Success and Error, comes from ImageAlignment
                // from here on.
                result = imageAlignment.Align(
                    sourceImageMat,
                    template,
                    config,
                    operationId,
                    _settings.UseSiftAlignment);

                // Only success is logged here; on failure the error is left in the returned
                // result.
                if (result.Success)
                    _logger.Log(operationId,
                        $"Выравнивание успешно завершено. Метод: {result.AlignmentMethod}, " +
                        $"коэффициент: {result.AlignmentRatio:F2}.");

                return result;
            }
        }

        /// <summary>Процедура бинаризации</summary>
        /// <param name="operationId">Идентификатор операции</param>
        /// <param name="image">Изображение</param>
        /// <param name="needCleanCells">Нужно ли очищать ячейки от элементов, имеющих вид рамки</param>
        /// <returns>Результат бинаризации</returns>
        public BinarizationResult Binarization(Guid operationId, byte[] image, bool needCleanCells = true)
        {
            // Needs no blank type or config, so no validation runs before decoding.
            _logger.Log(operationId, "Начало процедуры бинаризации.", image, LogLevel.Debug);

            // Загрузка изображения
            using (var src = Cv2.ImDecode(image, ImreadModes.Grayscale))
            {
                // needCleanCells is passed through; its default of true matches the value
                // FullRecognize uses internally.
                var result = new Binarization().Binarize(src, needCleanCells);

                return result;
            }
        }

        /// <summary>Определение координат полей из конфигурации</summary>
        /// <param name="blankType">Тип бланка</param>
        /// <returns>Координаты полей</returns>
        public RecognitionAreaResult GetFieldsCoordinates(string blankType)
        {
            // Logged as a system event since this call has no operation identifier.
            _logger.LogSystemEvent("Вызван метод GetFieldsCoordinates");
            var result = new RecognitionAreaResult();

            // There is no blank-type validation here: an unknown type returns an unsuccessful
            // result.
            if (!_configList.TryGetValue(blankType, out var config))
            {
                result.Success = false;
                result.Error = $"Конфигурация для бланка \'{blankType}\' не найдена";
                return result;
            }
            // Presence alone is not enough: the config's contents must also pass ConfigValidation
            // before coordinates are derived.
            var validationResult = ConfigValidation.Validate(config);
            if (!validationResult.Success)
            {
                result.Success = false;
                result.Error = validationResult.Error;
                return result;
            }

            // Coordinates are computed from the config alone; no image or template is involved.
            var areas = Features.Utilities.Coordinates.Coordinates.GetFieldCoordinates(config);
            result.Fields = areas;
            // Success is set explicitly only on this path; both failure paths return before it.
            result.Success = true;
            return result;
        }

        /// <summary>Получить все логи в виде zip-архива</summary>
        /// <returns>Результат с файл логов в виде zip-архива</returns>
        public GetLogsResult GetLogs()
        {
            // Returns a result even on error, so callers check ErrorMessage instead of catching.
            var result = new GetLogsResult();
            try
            {
                // Packs the files found in the configured log directory into zip archive bytes.
                var bytes =
                    Core.Logging.Utilities.GetLogs(_settings.LoggerSettings.LogDirectory);

                result.Log = bytes;

                // An empty archive is still returned as Log, with a message explaining that there
                // was nothing to export.
                if (bytes.Length == 0)
                    result.ErrorMessage = "Файлов для выгрузки не обнаружено";
            }
            catch (Exception ex)
            {
                // Any exception is converted into an empty Log plus the exception message.
                result.Log = Array.Empty<byte>();
                result.ErrorMessage = ex.Message;
            }

            return result;
        }


        /// <summary>Получить конфигурацию по определённому названию</summary>
        /// <param name="name">Название конфигурации (типа бланка)</param>
        /// <returns>Запрошенная конфигурация</returns>
        internal Config GetConfig(string name)
        {
            // Throws KeyNotFoundException for an unknown name; callers must know the type exists.
            return _configList[name];
        }

        /// <summary>Загрузить модель нейросети</summary>
        /// <param name="LibraryPath">Путь до библиотеки</param>
        /// <returns>Путь до файла с моделью нейросети</returns>
        private string LoadModel(string LibraryPath)
        {
            // Looks for *.onnx files directly in settings/model; EnumerateFiles with only a
            // pattern does not search subfolders.
            var ModelPath = new DirectoryInfo(Path.Combine(LibraryPath, "settings", "model"));
            var ModelFiles = ModelPath.EnumerateFiles("*.onnx");
            // No model means the module cannot recognize, so this throws and aborts the
            // constructor.
            if (!ModelFiles.Any())
            {
                var ErrMsg = "Файлы моделей НС не найдены!";

                _logger.LogSystemEvent(ErrMsg, LogLevel.Critical);

                throw new Exception(ErrMsg);
            }

            // Picks the file with the latest creation time: with a.onnx created before b.onnx,
            // b.onnx is chosen; the Any check above guarantees FirstOrDefault finds one.
            var ModelPathOut = ModelFiles.OrderByDescending(x => x.CreationTime)
                .Select(x => x.FullName)
                .FirstOrDefault();

            // Only the file name is logged, not the full path.
            _logger.LogSystemEvent("Выбрана модель НС: " + Path.GetFileName(ModelPathOut));
            return ModelPathOut;
        }

        /// <summary>Загрузить конфигурации</summary>
        /// <param name="ConfigurationPath">Путь до файлов конфигураций</param>
        /// <exception cref="Exception"></exception>
        /// <returns>Словарь с конфигурациями</returns>
        private Dictionary<string, Config> GetConfigs(string ConfigurationPath)
        {
            var ConfigList = new Dictionary<string, Config>();
            // Subfolders are searched too, so configs can be grouped in nested folders, but names
            // must stay unique across all of them.
            var jsonFilePaths = Directory.GetFiles(
                ConfigurationPath,
                "*.json",
                SearchOption.AllDirectories);
            // At least one config is required, otherwise the constructor fails here.
            if (jsonFilePaths.Length < 1)
            {
                var ErrMsg = "Не найдены json файлы";

                _logger.LogSystemEvent(ErrMsg, LogLevel.Critical);

                throw new Exception(ErrMsg);
            }

            for (var i = 0; i < jsonFilePaths.Length; i++)
            {
                var jsonFile = new FileInfo(jsonFilePaths[i]);
                // Skips a path that no longer exists as a file when it is opened.
                if (jsonFile.Exists)
                {
                    using (var fs = jsonFile.OpenRead())
                    {
                        using (var reader = new StreamReader(fs))
                        {
                            using (var jsonReader = new JsonTextReader(reader))
                            {
                                // StringEnumConverter lets enum values be written as names in the
                                // JSON, and Point2dJsonConverter is registered for point values; a
                                // new serializer is built per file.
                                var serializer = JsonSerializer.Create(new JsonSerializerSettings
                                {
                                    Converters = {new StringEnumConverter(), new Point2dJsonConverter()}
                                });

                                try
                                {
                                    // The key is the file name without extension: a file at
                                    // settings/configuration/sub/form1.json registers as "form1".
                                    var type = Path.GetFileNameWithoutExtension(jsonFile.FullName);
                                    var config = serializer.Deserialize<Config>(jsonReader);

                                    // This plain Exception is not a JsonSerializationException, so
                                    // the catch below does not intercept it and it propagates out
                                    // of the constructor.
                                    if (ConfigList.ContainsKey(type))
                                    {
                                        var ErrMsg = "В папках с конфигурациями найдено более одного файла с типом " +
                                                     type;
                                        _logger.LogSystemEvent(ErrMsg, LogLevel.Critical);
                                        throw new Exception(ErrMsg);
                                    }

                                    // Add would also throw on a duplicate key, but the check above
                                    // reports it with a clearer message first.
                                    ConfigList.Add(type, config);
                                }
                                catch (JsonSerializationException ex)
                                {
                                    // Only JsonSerializationException is rewrapped here, with the
                                    // file name, message and inner exception text, before being
                                    // rethrown as a critical error.
                                    var errorMsg = "При десериализации файла " +
                                                   Path.GetFileNameWithoutExtension(jsonFile.FullName) +
                                                   ".json произошла ошибка: " + ex.Message +
                                                   Environment.NewLine + ex.InnerException;
                                    _logger.LogSystemEvent(errorMsg, LogLevel.Critical);
                                    throw new Exception(errorMsg);
                                }
                            }
                        }
                    }
                }
            }

            // Lists the loaded type names so the log shows which blank types are available.
            _logger.LogSystemEvent(string.Format("Найдено {0} json-конфигураций. {1}", ConfigList.Count,
                string.Join(", ", ConfigList.Keys)));
            return ConfigList;
        }

        /// <summary>Загрузить шаблоны</summary>
        /// <param name="ConfigurationPath">Путь до файлов шаблонов</param>
        /// <exception cref="Exception"></exception>
        /// <returns>Словарь с шаблонами</returns>
        private Dictionary<string, byte[]> GetTemplates(string ConfigurationPath)
        {
            var TemplateList = new Dictionary<string, byte[]>();

            // EndsWith here is case-sensitive, so only lower-case "_template.tif" or
            // "_template.tiff" endings register as templates.
            var TemplatePathArray = Directory.GetFiles(
                    ConfigurationPath,
                    "*.*",
                    SearchOption.AllDirectories)
                .Where(f =>
                    f.EndsWith("_template.tif") ||
                    f.EndsWith("_template.tiff"))
                .Select(f => f)
                .ToArray();
            // At least one template is required, otherwise the constructor fails here.
            if (TemplatePathArray.Length < 1)
            {
                var ErrMsg = "Не найдены файлы изображений-шаблонов";

                _logger.LogSystemEvent(ErrMsg, LogLevel.Critical);

                throw new Exception(ErrMsg);
            }

            for (var i = 0; i < TemplatePathArray.Length; i++)
            {
                var templatePath = TemplatePathArray[i];
                // For example, form1_template.tif becomes "form1", the same key as form1.json;
                // Replace removes every "_template" occurrence in the name.
                var type = Path.GetFileNameWithoutExtension(templatePath).Replace("_template", "");
                // The whole file is kept in memory as bytes for the module's lifetime and decoded
                // later by alignment.
                var templateContent = File.ReadAllBytes(templatePath);

                // Example: form1_template.tif and form1_template.tiff both map to "form1", so
                // loading stops here with a critical error.
                if (TemplateList.ContainsKey(type))
                {
                    var ErrMsg = "В папках с шаблонами найдено более одного файла-изображения с типом " + type;
                    _logger.LogSystemEvent(ErrMsg, LogLevel.Critical);
                    throw new Exception(ErrMsg);
                }

                TemplateList.Add(type, templateContent);
            }

            // Lists the loaded template types, which can be compared with the config list logged
            // earlier.
            _logger.LogSystemEvent(string.Format("Найдено {0} изображений-шаблонов конфигураций. {1}",
                TemplateList.Count,
                string.Join(", ", TemplateList.Keys)));
            return TemplateList;
        }
    }
}
