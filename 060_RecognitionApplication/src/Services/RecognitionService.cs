/*
 * Runs scanned blank images through an external recognition module, then maps the module's result
 * into the contract type. The stages are alignment, an optional reference-point check,
 * binarization and recognition. InitModule creates a single module instance that every later call
 * shares, and each public operation except template lookup checks that it exists first.
 * RecognizeAsync and ReRecognizeAsync both align and then recognize, but only RecognizeAsync
 * checks reference points and binarizes. Alignment and recognition run on the thread pool with 40
 * s and 5 s limits. Most failures come back as a RecognitionResult with Success false, while
 * Binarize rethrows instead.
 */
using AutoMapper;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Recognition.Application.Contracts.Models;
using Recognition.Application.Contracts.Services;
using Recognition.Domain.Shared;
using Recognition.Domain.Shared.Services;
using RecognitionModule.Core.Logging.Models;
using RecognitionModule.Core.Models;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Recognition.Application.Services;

internal class RecognitionService : IRecognitionService
{
    private readonly IRecognitionSettings _recognitionSettings;
    private readonly ITemplateNameReader _reader;
    /// <summary>
    /// Optional: when either reference-point service is absent, CheckReferencePointsAsync skips the
    /// check and reports success.
    /// </summary>
    private readonly IReferencePointService? _referencePointService;
    private readonly IReferencePointConfigService? _referencePointConfigService;
    private readonly IMapper _mapper;
    private readonly ILogger<RecognitionService> _logger;

    /// <summary>
    /// Stays null until InitModule succeeds, and ThrowIfNotInitialized guards every use of it.
    /// </summary>
    private RecognitionModule.RecognitionModule _module;
    private readonly string _logPath;

    public RecognitionService(
        IConfiguration config,
        ITemplateNameReader reader,
        IRecognitionSettings recognitionSettings,
        IMapper mapper,
        ILogger<RecognitionService> logger,
        IReferencePointService? referencePointService = null,
        IReferencePointConfigService? referencePointConfigService = null)
    {
        // Takes the directory of the first Serilog sink's file path so the module logs sit beside
        // the host logs. For example, "%AppData%\App\logs\log.txt" gives "%AppData%\App\logs". The
        // case-insensitive replace then swaps the token for the roaming application-data folder,
        // and "RecognitionModuleLog" is appended as a subfolder.
        var logPath = Path.GetDirectoryName(config["Serilog:WriteTo:0:Args:path"]);
        logPath = logPath.Replace("%appdata%", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringComparison.InvariantCultureIgnoreCase);

        _logPath = Path.Combine(logPath, "RecognitionModuleLog");

        _reader = reader;
        _recognitionSettings = recognitionSettings;
        _referencePointService = referencePointService;
        _referencePointConfigService = referencePointConfigService;
        _mapper = mapper;
        _logger = logger;
    }

    /// <summary>
    /// Must run before any recognition or binarization call. A failure while building the module is
    /// only logged, which leaves _module null, so later calls fail through ThrowIfNotInitialized.
    /// </summary>
    public void InitModule()
    {
        try
        {
            // The log level is fixed at Information, while image saving and SIFT alignment follow
            // the injected settings.
            _module = new RecognitionModule.RecognitionModule(new RecognitionModule.Core.Models.RecognitionSettings()
            {
                LoggerSettings = new LoggerSettings
                {
                    LogDirectory = _logPath,
                    SaveImages = _recognitionSettings.SaveImages,
                    Level = LogLevel.Information
                },
                UseSiftAlignment = _recognitionSettings.UseSiftAlignment
            });
            _logger.LogInformation("Recognition module instance was initialized.");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex.ToString());
        }
    }

    /// <summary>
    /// Aligns the original bytes, checks reference points, binarizes, recognizes and maps, and each
    /// stage's image feeds the next. A failed alignment returns early with the untouched input
    /// image. Exceptions from any stage, including an uninitialized module, end in a failed result
    /// instead of propagating.
    /// </summary>
    public async Task<RecognitionResult> RecognizeAsync(RecognitionInput input)
    {
        try
        {
            _logger.LogInformation("Start Recognize image.");

            ThrowIfNotInitialized();

            byte[] imgData = input.File;

            RecognitionModule.Features.Alignment.Models.AlignmentResult alignResult = await AlignImageAsync(input.ScanId, imgData, input.TemplateName);
            if (!alignResult.Success)
            {
                return new RecognitionResult
                {
                    Success = false,
                    Error = alignResult.Error,
                    ProcessedImage = input.File
                };
            }

            // From here on the aligned image is used, but the reference-point check below still
            // reads the original input.File.
            imgData = alignResult.ProcessedImage;

            // Проверяем наличие реперных точек, а так же повороты листа, что допустимы для конкретного бланка
            bool refPointCheckResult = await CheckReferencePointsAsync(input);

            _logger.LogInformation("Binarise image.");

            var binarResult = _module.Binarization(input.ScanId, imgData, true);

            _logger.LogInformation($"Binarization result: {binarResult.Success}.");

            // A failed binarization is not fatal: imgData keeps the aligned image and recognition
            // runs on that.
            if (binarResult.Success)
            {
                imgData = binarResult.ProcessedImage;
            }

            RecognitionModule.Features.Recognition.Models.RecognitionResult result = await RecognizeImageAsync(input, imgData);

            // The mapped result gets its alignment fields filled in afterwards from the alignment
            // stage.
            var results = _mapper.Map<RecognitionResult>(result);
            // Failed alignments returned earlier, so alignResult.Success is always true here and
            // this equals the reference-point outcome. A sheet that aligned but failed Validate
            // reports false while its recognition data is still returned.
            results.AlignmentResult = alignResult.Success && refPointCheckResult;
            results.AlignmentError = alignResult.Error;

            results.AlignmentMethod = alignResult.AlignmentMethod;
            results.AlignmentRatio = alignResult.AlignmentRatio;
            return results;
        }
        catch (Exception e)
        {
            _logger.LogError("recognition error {0}", e);
            return new RecognitionResult
            {
                Success = false,
                AlignmentResult = false,
                Error = e.Message,
                ProcessedImage = input.File
            };
        }
        finally
        {
            _logger.LogInformation("End Recognize image.");
        }
    }

    /// <summary>
    /// Проверяем наличие реперных точек, а так же повороты листа, что допустимы для конкретного бланка.
    /// Функция возвращает <see langword="true"/> если ошибок нет или не определён тип бланка.
    /// </summary>
    private async Task<bool> CheckReferencePointsAsync(RecognitionInput input)
    {
        // A missing service means the check is not configured, so the blank passes.
        if (_referencePointService == null || _referencePointConfigService == null)
            return true;

        // The parse ignores case, and Enum.TryParse also accepts numeric strings.
        if (!Enum.TryParse(
            input.BlankType,
            true,
            out Kim.Common.Infrastructure.Enums.BlankBarcodeType blankType))
        {
            return true;
        }

        // BlankSubType is cast directly to the station-code enum, and the page number selects
        // which allowed angles apply.
        var angels = await _referencePointConfigService.GetAnglesAsync(
            blankType,
            (Kim.Common.Infrastructure.Enums.FormStationCodes)input.BlankSubType,
            input.PageNumber);

        // A null or empty angle list means this page has no constraint, so the check passes
        // without searching for points.
        if (angels?.Count > 0)
        {
            // Points are searched in the original, unaligned input.File.
            var refPoints = _referencePointService.Find(input.File);
            return _referencePointService.Validate(refPoints, angels);
        }

        return true;
    }

    /// <summary>
    /// Same as RecognizeAsync but without the reference-point check and binarization. The aligned
    /// image goes straight to recognition, and AlignmentResult reflects alignment alone.
    /// </summary>
    public async Task<RecognitionResult> ReRecognizeAsync(RecognitionInput input)
    {
        try
        {
            _logger.LogInformation("Start Re-Recognize image.");

            ThrowIfNotInitialized();

            byte[]? imgData = input.File;

            RecognitionModule.Features.Alignment.Models.AlignmentResult alignResult = await AlignImageAsync(input.ScanId, imgData, input.TemplateName);
            if (!alignResult.Success)
            {
                return new RecognitionResult
                {
                    Success = false,
                    Error = alignResult.Error,
                    ProcessedImage = input.File
                };
            }

            imgData = alignResult.ProcessedImage;

            RecognitionModule.Features.Recognition.Models.RecognitionResult result = await RecognizeImageAsync(input, imgData);

            var results = _mapper.Map<RecognitionResult>(result);
            results.AlignmentResult = alignResult.Success;
            results.AlignmentError = alignResult.Error;
            results.AlignmentRatio = alignResult.AlignmentRatio;
            results.AlignmentMethod = alignResult.AlignmentMethod;
            return results;
        }
        catch (Exception e)
        {
            _logger.LogError("re-recognition error {0}", e);
            return new RecognitionResult
            {
                Success = false,
                AlignmentResult = false,
                Error = e.Message,
                ProcessedImage = input.File
            };
        }
        finally
        {
            _logger.LogInformation("End Re-Recognize image.");
        }
    }

    /// <summary>
    /// Binarizes the original input without aligning it and returns the module's processed image
    /// whatever its Success flag says. Unlike the other operations it logs and rethrows, so an
    /// uninitialized module reaches the caller as InvalidOperationException.
    /// </summary>
    public byte[] Binarize(RecognitionInput input)
    {
        try
        {
            _logger.LogInformation("Binarise image.");

            ThrowIfNotInitialized();

            var result = _module.Binarization(input.ScanId, input.File, true);
            return result.ProcessedImage;
        }
        catch (Exception e)
        {
            _logger.LogError("binarization error {0}", e);
            throw;
        }
    }

    /// <summary>
    /// Needs no module. An empty Name means the reader found no matching template or failed to read
    /// the mapping.
    /// </summary>
    public async Task<RecognitionTemplate> GetTemplateNameAsync(RecognitionArgs args)
    {
        var name = await _reader.GetTemplateName(args);
        return new RecognitionTemplate
        {
            Name = name
        };
    }

    /// <summary>
    /// Runs the module's synchronous Recognize on the thread pool and waits at most 5 s, after
    /// which WaitAsync throws TimeoutException. That exception and any other become a module result
    /// with Success false, BlankType set to the template name and the image kept, so callers always
    /// have something to map.
    /// </summary>
    private async Task<RecognitionModule.Features.Recognition.Models.RecognitionResult> RecognizeImageAsync(RecognitionInput input, byte[]? imgData)
    {
        try
        {
            _logger.LogInformation("Recognize image.");

            RecognitionModule.Features.Recognition.Models.RecognitionResult result =
                await Task.Run(() =>
                {
                    return _module.Recognize(input.ScanId, imgData, input.TemplateName);
                }).WaitAsync(TimeSpan.FromSeconds(5));

            _logger.LogInformation($"Recognize image result {result.Success}.");

            // The returned image is always the one passed in (aligned and possibly binarized),
            // replacing whatever the module put there.
            result.ProcessedImage = imgData;
            return result;
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
            return new RecognitionModule.Features.Recognition.Models.RecognitionResult
            {
                ProcessedImage = imgData,
                Success = false,
                BlankType = input.TemplateName,
                Error = e.Message
            };
        }
    }

    /// <summary>
    /// Runs Align on the thread pool with a 40 s limit. Only a timeout and a full-disk IOException
    /// are turned into failed results, and any other exception reaches the caller's catch.
    /// </summary>
    private async Task<RecognitionModule.Features.Alignment.Models.AlignmentResult> AlignImageAsync(Guid operationId, byte[]? image, string templateName)
    {
        try
        {
            _logger.LogInformation("Align image.");

            RecognitionModule.Features.Alignment.Models.AlignmentResult result =
                await Task.Run(() => _module.Align(operationId, image, templateName)).WaitAsync(TimeSpan.FromSeconds(40));

            _logger.LogInformation($"Align image result {result.Success}. {result.Error}");

            // On failure the caller gets the original bytes back rather than anything the module
            // produced.
            if (!result.Success)
                result.ProcessedImage = image;

            return result;
        }
        catch (TimeoutException)
        {
            _logger.LogInformation("Align image timeout exception.");
            return new RecognitionModule.Features.Alignment.Models.AlignmentResult
            {
                Error = "Время ожидания истекло.",
                Success = false,
                ProcessedImage = image
            };
        }
        catch (IOException ioe) when (ioe.Message.Contains("No space left on device", StringComparison.InvariantCultureIgnoreCase))
        {
            // The full-disk case is recognised by message text, so an IOException with other
            // wording propagates.
            _logger.LogError("Критическая ошибка: недостаточно места на диске.");
            return new RecognitionModule.Features.Alignment.Models.AlignmentResult
            {
                Error = "На диске недостаточно свободного места. Освободите место или используйте другой компьютер",
                Success = false,
                ProcessedImage = image
            };
        }
    }

    /// <summary>
    /// Guards calls made before InitModule has succeeded.
    /// </summary>
    private void ThrowIfNotInitialized()
    {
        if (_module == null)
        {
            throw new InvalidOperationException("Recognition module was not initialized.");
        }
    }
}
