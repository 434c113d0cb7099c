/*
 * Turns scanned page images into stored scan records. Each image is checked for emptiness and
 * format, its barcodes are read into a blank type, and it is rotated when that type allows. A
 * remote recognition service then recognizes it with a template, or only binarizes it when no
 * template matches, and the result is saved. Format problems are gathered per scan session in the
 * memory cache and reported when that session is closed. One static recognition client is shared
 * by every instance under a lock; closing a session or finishing a re-recognition drops it, so the
 * next call builds a fresh one.
 */
using AutoMapper;
using Kim.Common.Infrastructure.Enums;
using Kim.Extension;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Repository.Ef;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Scan.Domain.Shared.Contracts.BarcodeReader;
using Scan.Domain.Shared.Contracts.BlankTypeDetector;
using Scan.Domain.Shared.Contracts.ProcessImage;
using Scan.Domain.Shared.Entities;
using Scan.Domain.Shared.Models;
using Scan.Domain.Shared.Models.Recognition;
using Scan.Ef;
using Scheduler.Core.Enums;
using Shared.Application.Contracts.Services;
using Shared.Domain.Extensions;
using System.Text.Json;
using RecognitionApi;
using RecognitionResult = Scan.Domain.Shared.Models.Recognition.RecognitionResult;
using FileInfo = System.IO.FileInfo;
using ScanSession = Scan.Domain.Shared.Entities.ScanSession;

namespace Scan.Application.Services;

internal class ScanProcessService : IScanProcessService
{
    /// <summary>
    /// Shared by all instances of the service. It is null until GetOrCreateRecognitionClient builds
    /// it, and DestroyRecognitionClient sets it back to null.
    /// </summary>
    private static RecognitionService _recognitionService;
    /// <summary>
    /// Guards both the lazy creation and the reset of _recognitionService, so two threads cannot
    /// each build a client.
    /// </summary>
    private static readonly object _recognitionLock = new();
    private readonly IApiRegistrationService _apiRegistrationService;
    private readonly IBarcodeReaderService _bcReaderService;
    private readonly IBlankTypeService _btService;
    private readonly IMemoryCache _cache;
    private readonly IConfigurationService _configService;
    private readonly IImageService _imgService;
    private readonly ILogger<ScanProcessService> _logger;
    private readonly IMapper _mapper;
    private readonly IRepository<ScanDbContext> _repository;
    private readonly IScanService _scanService;

    public ScanProcessService(IRepository<ScanDbContext> repository,
        IScanService scanService,
        IApiRegistrationService apiRegistrationService,
        IConfigurationService configService,
        IBlankTypeService blankTypeService,
        IBarcodeReaderService barcodeReaderService,
        IImageService imgService,
        IMemoryCache cache,
        IMapper mapper,
        ILogger<ScanProcessService> logger
    )
    {
        _repository = repository;
        _imgService = imgService;
        _bcReaderService = barcodeReaderService;
        _apiRegistrationService = apiRegistrationService;
        _btService = blankTypeService;
        _mapper = mapper;
        _configService = configService;
        _scanService = scanService;
        _cache = cache;
        _logger = logger;
    }

    /// <summary>
    /// Inserts a session stamped with the local start time. The session id is read only after
    /// SaveChangesAsync, so a key assigned on save is the one returned.
    /// </summary>
    public async Task<int> CreateScanSessionAsync(Scanner scanner, int scanAuditoriumExamId)
    {
        var sessionId = await _repository.ExecuteAsync(async ctx =>
        {
            var session = new ScanSession
            {
                AuditoriumExamId = scanAuditoriumExamId,
                ScannerName = scanner.Name,
                ScannerVendor = scanner.Vendor,
                ScannerModel = scanner.Model,
                Start = DateTime.Now
            };
            await ctx.ScanSessions.AddAsync(session);
            await ctx.SaveChangesAsync();
            return session.Id;
        });
        return sessionId;
    }

    /// <summary>
    /// An unknown session id is passed over without an error. The shared client is still dropped,
    /// and any bad-format flags collected for the session are still reported.
    /// </summary>
    public async Task<ScanSessionResult> CloseScanSessionAsync(int scanSessionId)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            var session = await ctx.ScanSessions.FirstOrDefaultAsync(s => s.Id == scanSessionId);
            if (session != null)
            {
                session.End = DateTime.Now;
                await ctx.SaveChangesAsync();
            }
        });

        DestroyRecognitionClient();

        // This must build the same key as RegisterBadFormatImage. nameof yields the parameter
        // name, so session 42 gives "scanSessionId_42" in both methods; renaming either parameter
        // breaks the match.
        var cacheKey = $"{nameof(scanSessionId)}_{scanSessionId}";
        if (_cache.TryGetValue(cacheKey, out BadFormatType badFormat))
        {
            // The entry is removed, so a second close of the same session reports success.
            _cache.Remove(cacheKey);
            return new ScanSessionResult
            {
                Success = false,
                Error = badFormat.GetDescription(", ")
            };
        }

        return new ScanSessionResult
        {
            Success = true
        };
    }

    /// <summary>
    /// Any failure, whether building the client or calling InitAsync, is logged with its cause and
    /// rethrown as an InvalidOperationException carrying a fixed user message.
    /// </summary>
    public async Task InitRecognitionModule()
    {
        try
        {
            var recognitionProxy = GetOrCreateRecognitionClient();
            await recognitionProxy.InitAsync();
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Init Recognition module error.");
            throw new InvalidOperationException(
                "Нарушена конфигурация компонентов обработки изображений, сканирование отменено.");
        }
    }

    /// <summary>
    /// No file on disk backs these bytes, so the current time is used as the scan time.
    /// </summary>
    public async Task ProcessImageAsync(string fileName, byte[] fileData, int examModuleId, int scanSessionId)
    {
        await ProcessImageAsync(new ProcessImageArgument
        {
            ExamModuleId = examModuleId,
            ScanSessionId = scanSessionId,
            FileName = fileName,
            FileData = fileData,
            LastWriteTime = DateTime.Now
        });
    }

    /// <summary>
    /// Reads the whole file and uses its last write time as the scan time. Unlike the input-based
    /// overload, this one leaves the file in place.
    /// </summary>
    public async Task ProcessImageAsync(string fileName, string imageFormat, int examModuleId, int scanSessionId)
    {
        await ProcessImageAsync(new ProcessImageArgument
        {
            ExamModuleId = examModuleId,
            ScanSessionId = scanSessionId,
            FileName = fileName,
            ImageFormat = imageFormat,
            FileData = await File.ReadAllBytesAsync(fileName),
            LastWriteTime = File.GetLastWriteTime(fileName)
        });
    }

    /// <summary>
    /// Waits 500 ms, cancellable through the token, then reads the file exclusively, processes it
    /// and deletes it. If processing throws, the delete is skipped and the file stays.
    /// </summary>
    public async Task ProcessImageAsync(ProcessImageInput input, CancellationToken token)
    {
        await Task.Delay(500, token);

        _logger.LogInformation($"start processing file {input.FileName}, scanSessionId {input.ScanSessionId}");

        var file = new FileInfo(input.FileName);
        var scanTime = file.LastWriteTime;
        // FileShare.None makes the open fail while another process still has the file open.
        await using var fs = new FileStream(input.FileName,
            FileMode.Open,
            FileAccess.Read,
            FileShare.None,
            4096,
            FileOptions.None);

        var buffer = new byte[fs.Length];
        await fs.ReadAsync(buffer, 0, (int)fs.Length, token).ConfigureAwait(false);
        // Disposing here releases the exclusive handle before processing and before File.Delete.
        // Without it, the await using would release the handle only at method exit, after the
        // delete.
        await fs.DisposeAsync();

        _logger.LogInformation("detecting barcodes");
        await ProcessImageAsync(new ProcessImageArgument
        {
            ExamModuleId = input.ExamModuleId,
            ScanSessionId = input.ScanSessionId,
            FileName = input.FileName,
            FileData = buffer,
            LastWriteTime = scanTime
        });

        // Runs only when processing returned normally. Empty and bad-format images also reach this
        // line, so they are deleted too.
        File.Delete(input.FileName);
    }

    /// <summary>
    /// Re-recognizes a stored scan. With a template, the new recognition JSON is stored. With no
    /// template, or on any exception, the scan's recognition JSON is set to null. The shared client
    /// is dropped in every case after the lookup.
    /// </summary>
    public async Task ProcessImageAsync(Guid scanId)
    {
        var scan = await _scanService.GetScanWithFileAsync(scanId);
        if (scan == null)
        {
            _logger.LogError($"Не удалось загрузить изображение по Id {scanId}.");
            return;
        }

        var recognitionService = GetOrCreateRecognitionClient();
        try
        {
            // InitAsync is awaited on each call. Its failure falls into the catch below, which
            // clears the scan's JSON.
            await recognitionService.InitAsync();

            var args = new RecognitionArgs
            {
                ExamType = _configService.ExamType.ToString(),
                SubjectCode = scan.SubjectCode,
                BlankType = scan.Type.ToString(),
                BlankSubType = (int)scan.SubType,
                PageNumber = scan.PageNo
            };
            _logger.LogInformation("get a template for image recognition. args: " + JsonSerializer.Serialize(args));
            var template = await recognitionService.GetTemplateNameAsync(args);
            if (!string.IsNullOrEmpty(template.Name))
            {
                _logger.LogInformation("re-recognize image via recognition service. template name: " + template.Name +
                                       ".");
                var response = await recognitionService.ReRecognizeAsync(new RecognitionInput
                {
                    ScanId = scanId,
                    File = scan.Data,
                    TemplateName = template.Name,
                    BlankType = scan.Type.ToString(),
                    BlankSubType = (int)scan.SubType,
                    PageNumber = scan.PageNo
                });
                _logger.LogInformation("got response from recognition service.");

                var recognitionResult = _mapper.Map<RecognitionResult>(response);
                recognitionResult.TemplateName = template.Name;
                var recognitionJson = recognitionResult.ToJson();

                await _scanService.UpdateScanAsync(scanId, recognitionJson);
            }
            else
            {
                _logger.LogInformation("template not found.");
                await _scanService.UpdateScanAsync(scanId, null);
            }
        }
        catch (Exception e)
        {
            _logger.LogError("re-recognition error: {0}", e);
            await _scanService.UpdateScanAsync(scanId, null);
        }
        finally
        {
            DestroyRecognitionClient();
        }
    }

    /// <summary>
    /// The base URL is fetched from the registration service only when a new client is built. A
    /// changed URL is picked up only after DestroyRecognitionClient has run.
    /// </summary>
    private RecognitionService GetOrCreateRecognitionClient()
    {
        lock (_recognitionLock)
        {
            if (_recognitionService == null)
            {
                var baseUrl = _apiRegistrationService.GetBaseUrl("recognition");
                _logger.LogInformation("Create Recognition service proxy. BaseUrl: " + baseUrl + ".");
                _recognitionService = new RecognitionService(baseUrl, new HttpClient());
            }

            return _recognitionService;
        }
    }

    private void DestroyRecognitionClient()
    {
        _logger.LogInformation("Destroy Recognition service proxy.");
        lock (_recognitionLock)
        {
            // Only the shared reference is dropped: an image or a re-recognition still running on
            // this client keeps it to the end, so it is not disposed under them.
            _recognitionService = null;
        }
    }

    /// <summary>
    /// Main pipeline: empty check, format check, barcode parsing, rotation, subject code lookup,
    /// recognition, then save. The first two checks return early and save nothing.
    /// </summary>
    private async Task ProcessImageAsync(ProcessImageArgument input)
    {
        _logger.LogInformation($"start processing file {input.FileName}, scanSessionId {input.ScanSessionId}");

        var contentType = _imgService.GetContentType(input.FileName);
        // An empty image is skipped silently. Unlike a bad format, it is not recorded for the
        // session.
        if (await _imgService.IsEmpty(input.FileData))
        {
            _logger.LogInformation("Empty image detected.");
            return;
        }

        var badFormat = await _imgService.CheckImageFormatAsync(input.FileData);
        if (badFormat != BadFormatType.None)
        {
            _logger.LogError($"Image is {badFormat}.");
            // The flag is only remembered in the cache. The caller learns of it when
            // CloseScanSessionAsync runs.
            RegisterBadFormatImage(input.ScanSessionId, badFormat);
            return;
        }

        _logger.LogInformation("detecting barcodes");
        var barcodes = await _bcReaderService.FindBarcodeAsync(input.FileData);
        var bt = _btService.Parse(barcodes);
        _logger.LogDebug("detected barcodes {0}.", JsonSerializer.Serialize(barcodes));

        // Rotation is skipped for Service and Unknown blanks; every other type is rotated using
        // the barcodes that were found.
        if (bt.Type is not (BlankBarcodeType.Service or BlankBarcodeType.Unknown))
        {
            _logger.LogInformation("auto rotate image");
            input.FileData = await _imgService.AutoRotateImageAsync(input.FileData, contentType, barcodes,
                bt.Type, bt.SubType);
        }

        // The subject code comes from the QR value and the blank type within the session, and
        // feeds the template lookup.
        var blankSubjectCode = await _scanService.ParseBlankSubjectCodeByQr(input.ScanSessionId, bt.Type, bt.Qr);

        DateTime? recognitionCompletedTime = null;
        RecognitionResult recognitionResult = null;
        string recognitionJson = null;

        // The id is created before recognition so the recognition requests and the saved record
        // carry the same ScanId.
        var scanId = Guid.NewGuid();
        // Any recognition or binarization failure is only logged by message. The image is still
        // saved, with null recognition JSON and no completion time.
        try
        {
            var recognitionService = GetOrCreateRecognitionClient();

            var args = new RecognitionArgs
            {
                ExamType = _configService.ExamType.ToString(),
                SubjectCode = blankSubjectCode,
                BlankType = bt.Type.ToString(),
                BlankSubType = (int)bt.SubType,
                PageNumber = bt.PageNo
            };

            _logger.LogInformation("get a template for image recognition. args: " + JsonSerializer.Serialize(args));
            var template = await recognitionService.GetTemplateNameAsync(args);
            // Without a template only a binarized image comes back. recognitionJson and
            // recognitionCompletedTime stay null, but the processed image is still saved.
            if (string.IsNullOrEmpty(template.Name))
            {
                _logger.LogInformation("template not found.");
                recognitionResult = await BinarazeAsync(scanId, recognitionService, input.FileData);
            }
            else
            {
                _logger.LogInformation(
                    $"recognize image via recognition service. template name: {template.Name}.");
                var response = await recognitionService.RecognizeAsync(new RecognitionInput
                {
                    ScanId = scanId,
                    TemplateName = template.Name,
                    File = input.FileData,
                    BlankType = bt.Type.ToString(),
                    BlankSubType = (int)bt.SubType,
                    PageNumber = bt.PageNo
                });
                // Success is only logged; a failed response is still mapped and stored as JSON
                // with a completion time.
                _logger.LogInformation($"got response from recognition service. Recongnition result: {response.Success}.");

                recognitionResult = _mapper.Map<RecognitionResult>(response);
                recognitionResult.TemplateName = template.Name;
                recognitionJson = recognitionResult.ToJson();
                recognitionCompletedTime = DateTime.Now;
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message);
        }

        _logger.LogInformation("save image.");
        // Data prefers the processed image and falls back to the input. OriginalData is
        // input.FileData, which by now is the rotated image when rotation ran.
        await _scanService.SaveScanAsync(new ScannedImage
        {
            ScanId = scanId,
            ScanSessionId = input.ScanSessionId,
            ContentType = contentType,
            Data = recognitionResult?.ProcessedImage ?? input.FileData,
            OriginalData = input.FileData,
            BlankType = bt.Type,
            BlankSubType = bt.SubType,
            QrCode = bt.Qr,
            Ean13 = bt.Ean13,
            PageNo = bt.PageNo,
            PageCount = bt.PageCount,
            Rotation = 0,
            RecognitionJson = recognitionJson,
            ScanTime = input.LastWriteTime,
            RecognitionCompletedTime = recognitionCompletedTime
        });
    }

    /// <summary>
    /// Sends the image with an empty template name and wraps the returned bytes in a result that
    /// holds only ProcessedImage. TemplateName is not set on that result, and no JSON is produced
    /// from it.
    /// </summary>
    private async Task<RecognitionResult> BinarazeAsync(Guid scanId, RecognitionService recognitionService,
        byte[] buffer)
    {
        _logger.LogInformation("try to binarize image via recognition service.");

        var processed = await recognitionService.BinarizeAsync(
            new RecognitionInput
            {
                ScanId = scanId,
                TemplateName = string.Empty,
                File = buffer
            });
        _logger.LogInformation("got response from recognition service.");

        var recognitionResult = new RecognitionResult
        {
            ProcessedImage = processed
        };
        return recognitionResult;
    }

    /// <summary>
    /// Flags from several images of one session are combined. With no entry yet, existing is the
    /// enum's default (zero), so first flag A, then flag B, leaves A | B. No expiry is set, so the
    /// entry stays until the session is closed.
    /// </summary>
    private void RegisterBadFormatImage(int scanSessionId, BadFormatType badFormat)
    {
        var cacheKey = $"{nameof(scanSessionId)}_{scanSessionId}";
        _cache.TryGetValue(cacheKey, out BadFormatType existing);
        _cache.Set(cacheKey, existing | badFormat);
    }
}
