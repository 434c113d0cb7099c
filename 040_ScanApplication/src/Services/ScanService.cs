/*
 * Stores, checks, orders and serves scanned exam blank images and their metadata through an EF
 * Core context obtained from the repository. A new scan first gets exam and station data from
 * GetExamInfo, which caches it per scan session. VerifyBlank then sets the subject code, ORs
 * BadFormatType flags from the barcode, QR and recognition results, and fills in the next-blank
 * barcode read by ParseNextBlankEan13; after that the scan is saved with the next order number.
 * Image bytes pass through the image service's EncodeDecode, keyed by scan session id, both when
 * saving and when reading, rotating or cropping. Reordering and sorting hand scan lists to the
 * sorting service, which rewrites sequence and next-blank data before saving.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using ExamManagement.Domain.Shared.Entities;
using ExamManagement.Domain.Shared.Enums;
using Kim.Common.Infrastructure.Enums;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Repository.Ef;
using Scan.Application.Contracts.Enums;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Scan.Domain.Extensions;
using Scan.Domain.Shared.Contracts;
using Scan.Domain.Shared.Contracts.BlankTypeDetector;
using Scan.Domain.Shared.Contracts.ProcessImage;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Contracts.Sorting;
using Scan.Domain.Shared.Enums;
using Scan.Domain.Shared.Models;
using Scan.Domain.Shared.Models.Recognition;
using Scan.Ef;
using Scheduler.Core.Async;
using BlankType = Scan.Application.Contracts.Models.BlankType;
using ScanMetadata = Scan.Domain.Shared.Entities.ScanMetadata;
using Scheduler.Core.Entities;
using Shared.Application.Contracts.Services;
using Shared.Domain.Extensions;

namespace Scan.Application.Services;

/// <summary>
/// Implements both the application-level and the domain-level IScanService, so one instance serves
/// UI-facing queries and domain-facing calls such as GetDomainScansAsync and GetScanInfoAsync.
/// </summary>
[SuppressMessage("ReSharper", "UnusedMember.Global")]
internal class ScanService : Contracts.Services.IScanService, Domain.Shared.Contracts.IScanService
{
    private readonly IBlankConfiguration _blankConfiguration;
    private readonly IBlankQrVerificationService _blankQrVerificationService;
    private readonly IBlankTypeService _btService;

    /// <summary>
    /// Holds two kinds of entries: "scans_{auditoriumExamId}" barcode maps used by
    /// HasDuplicateAsync (5 minute absolute lifetime) and "scanSessionIdExamInfo{id}" exam info
    /// from GetExamInfo (1 minute sliding lifetime).
    /// </summary>
    private readonly IMemoryCache _cache;
    private readonly IComputerInfoService _computerInfoService;
    private readonly IImageService _imageService;
    private readonly ILogger<ScanService> _logger;
    private readonly IMapper _mapper;
    private readonly IReferencePointsChecker _referencePointsChecker;
    private readonly IRepository<ScanDbContext> _repository;
    private readonly IScheduleManager _scheduleManager;
    private readonly ISortingService _sortingService;
    private readonly IStatisticCalcService _statisticsCalcService;

    public ScanService(IRepository<ScanDbContext> repository, IComputerInfoService computerInfoService,
        IScheduleManager scheduleManager, IBlankConfiguration blankConfiguration,
        IImageService imageService, IBlankTypeService btService, IBlankQrVerificationService blankQrVerificationService,
        IReferencePointsChecker referencePointsChecker, ISortingService sortingService,
        IStatisticCalcService statisticsCalcService, IMemoryCache cache,  IMapper mapper, 
        ILogger<ScanService> logger)
    {
        _repository = repository;
        _computerInfoService = computerInfoService;
        _scheduleManager = scheduleManager;
        _blankConfiguration = blankConfiguration;
        _imageService = imageService;
        _btService = btService;
        _blankQrVerificationService = blankQrVerificationService;
        _referencePointsChecker = referencePointsChecker;
        _sortingService = sortingService;
        _statisticsCalcService = statisticsCalcService;
        _cache = cache;
        _mapper = mapper;
        _logger = logger;
    }

    /// <summary>
    /// Returns the scans of one auditorium exam in Order sequence after filtering them by the
    /// requested statistic category. The contract enum is mapped to the domain enum first, so both
    /// enums must stay mappable.
    /// </summary>
    public async Task<List<Contracts.Models.ScanMetadata>> GetScansAsync(int scanAuditoriumExamId, Contracts.Enums.ScanStats filter = default, bool includeDeleted = false)
    {
        var scanFilter = _mapper.Map<Domain.Shared.Enums.ScanStats>(filter);

        return await _repository.ExecuteAsync(async ctx =>
        {
            // FirstAsync throws when no auditorium exam has this id; a null auditorium code
            // becomes 0 through the default fallback.
            var auditoriumInfo = await ctx.ScanAuditoriumExams
                .Where(sae => sae.Id == scanAuditoriumExamId)
                .Select(sae => new
                {
                    AuditoriumCode = sae.Auditorium.Code ?? default,
                    SubjectCode = sae.Auditorium.ExamModule.Exam.SubjectCode,
                    ModuleType = sae.Auditorium.ExamModule.ModuleType
                })
                .FirstAsync();

            // The subject must exist in the schedule, because the statistics filter needs the full
            // subject object and not just its code.
            var subject =  (await _scheduleManager.GetSubjectsAsync())
                .FirstOrDefault(s => s.SubjectCode == auditoriumInfo.SubjectCode);

            if (subject is null)
            {
                throw new InvalidOperationException($"В расписании отуствует предмет с кодом {auditoriumInfo.SubjectCode}.");
            }
                
            // Deleted scans are dropped here unless includeDeleted is set, so the statistics
            // filter only sees the scans the caller asked for.
            var scans = await ctx.ScanSessions
                .Where(s => s.AuditoriumExamId == scanAuditoriumExamId)
                .SelectMany(s => s.Scans)
                .Where(s => includeDeleted || (s.IsDeleted == false))
                .OrderBy(s => s.Order)
                .ToListAsync();

            // ScanInAuditory is true for every module type except Oral. OfType keeps only
            // ScanMetadata items from whatever the filter returns.
            scans = _statisticsCalcService
                .Filter(scanFilter,
                    new StatParams { AuditoriumCode = auditoriumInfo.AuditoriumCode, 
                        ScanInAuditory = auditoriumInfo.ModuleType != ModuleType.Oral, 
                        Subject = subject }, scans)
                .OfType<ScanMetadata>()
                .ToList();

            return _mapper.Map<List<Contracts.Models.ScanMetadata>>(scans);
        });
    }

    public async Task<Contracts.Models.ScanMetadata> GetScanAsync(Guid id)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // A missing or deleted id yields null from FirstOrDefaultAsync, and that null is what
            // gets passed to the mapper.
            var scan = await ctx.Scans
                .Where(b => !b.IsDeleted)
                .Where(b => b.Id == id)
                .FirstOrDefaultAsync();

            return _mapper.Map<Contracts.Models.ScanMetadata>(scan);
        });
    }

    public async Task<ScanWithFile?> GetScanWithFileAsync(Guid id)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // Only the columns needed for the reply are projected, including the stored file
            // bytes. A missing or deleted id makes FirstAsync throw rather than return null.
            var scan = await ctx.Scans
                .Where(b => !b.IsDeleted)
                .Where(b => b.Id == id)
                .Select(b => new
                {
                    b.Id,
                    b.SubjectCode,
                    Type = b.BlankType,
                    SubType = b.BlankSubType,
                    b.PageNo,
                    b.ScanFile.ContentType,
                    b.ScanFile.Data,
                    b.ScanSessionId
                })
                .FirstAsync();

            // Stored bytes are run back through EncodeDecode with the scan's own session id, the
            // same call SaveScanAsync applies before storing.
            var decoded = _imageService.EncodeDecode(scan.Data, scan.ScanSessionId);

            return new ScanWithFile
            {
                Id = scan.Id,
                SubjectCode = scan.SubjectCode,
                Type = scan.Type,
                SubType = scan.SubType,
                PageNo = scan.PageNo,
                ContentType = scan.ContentType,
                Data = decoded
            };
        });
    }

    public async Task RemoveScansAsync(List<Guid> ids)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            // Ids with no matching row are ignored. Matching rows are removed from the context
            // outright, not marked with IsDeleted.
            var scans = await ctx.Scans
                .Where(s => ids.Contains(s.Id))
                .ToListAsync();

            ctx.RemoveRange(scans);
            await ctx.SaveChangesAsync();
        });
    }

    /// <summary>
    /// Falls back to the subject code of the session's exam in three cases: the QR is null or
    /// empty, the barcode type is outside the four verifiable kinds, or QR verification fails.
    /// </summary>
    public async Task<int> ParseBlankSubjectCodeByQr(int scanSessionId, BlankBarcodeType bt, string qr)
    {
        var examInfo = await GetExamInfo(scanSessionId);
        if (string.IsNullOrEmpty(qr))
        {
            return examInfo.SubjectCode;
        }

        // HasFlag on this combined mask is true only when every bit of bt is also in the mask, so
        // a value that mixes one of these types with another type is rejected.
        var verifyBlankTypeList = BlankBarcodeType.NewScanPackage |
                                  BlankBarcodeType.OldScanPackage |
                                  BlankBarcodeType.Registration |
                                  BlankBarcodeType.Work;

        //проверяем сначала, что это бланк регистрации или работы
        if (!verifyBlankTypeList.HasFlag(bt))
        {
            return examInfo.SubjectCode;
        }
            
        // Only a QR that verifies against the exam info can override the subject code.
        if (_blankQrVerificationService.Verify(qr, examInfo, out var result))
        {
            return result.SubjectCode;
        }
            
        return examInfo.SubjectCode;
    }

    public async Task<bool> CanChangeBlankNumberOrTypeAsync(Guid scanId)
    {
        return await _repository.ExecuteAsync(ctx =>
        {
            // Because && binds tighter than ||, this is true either for an Unknown blank, or for a
            // Form whose subtype is Undefined in the Staff auditorium; deleted scans never
            // qualify.
            return ctx.Scans
                .Where(s => s.Id == scanId)
                .Where(s => !s.IsDeleted)
                .Where(s => s.BlankType == BlankBarcodeType.Unknown ||
                            s.BlankType == BlankBarcodeType.Form &&
                            s.BlankSubType == FormStationCodes.Undefined &&
                            s.ScanSession.AuditoriumExam.Auditorium.Code == (int)AuditoriumCodes.Staff)
                .AnyAsync();
        });
    }

    /// <summary>
    /// Reports whether any other non-deleted scan in the same auditorium exam carries the same
    /// EAN-13. The map holds only scans with a non-empty code, so a null or empty barcode never
    /// counts as a duplicate.
    /// </summary>
    public async Task<bool> HasDuplicateAsync(Guid scanId, int scanAuditoriumExamId, string? barcode)
    {
        // On a cache miss the map is rebuilt from the database. A change made within the 5 minute
        // lifetime is seen only if SetBlankNumberAsync removes the entry.
        if (!_cache.TryGetValue($"scans_{scanAuditoriumExamId}", out Dictionary<Guid, string?> ids))
        {
            var scans = await _repository.ExecuteAsync(ctx =>
            {
                return ctx.Scans
                    .Where(s => s.ScanSession.AuditoriumExamId == scanAuditoriumExamId)
                    .Where(s => !s.IsDeleted)
                    .ToListAsync();
            });

            // Scans without an EAN-13 are left out. ToDictionary keys by scan Id, so keys are
            // unique even when two scans share a barcode.
            ids = scans
                .Select(s => new { s.Id, Ean13 = s.GetEan13() })
                .Where(s => !string.IsNullOrEmpty(s.Ean13))
                .ToDictionary(s => s.Id, s => s.Ean13);

            _cache.Set($"scans_{scanAuditoriumExamId}", ids, TimeSpan.FromMinutes(5));
        }

        // The scan's own entry is skipped. For example, if scans A and B both hold the same code,
        // checking A finds B and returns true.
        return ids.Any(i => i.Key != scanId && i.Value == barcode);
    }

    public async Task<bool> IsValidEan13Async(string barcode)
    {
        // The check itself runs synchronously; Task.FromResult only wraps it to fit the async
        // contract.
        return await Task.FromResult(barcode.IsValidEan13());
    }

    /// <summary>
    /// A barcode passes only when it is a valid EAN-13 and the blank type service maps it to one of
    /// the four types that carry a verifiable code field.
    /// </summary>
    public async Task<bool> IsValidBlankBarcodeTypeAsync(string barcode)
    {
        if (!barcode.IsValidEan13())
        {
            return false;
        }

        var barcodeType = _btService.GetBlankType(barcode);

        return await Task.FromResult((
            BlankBarcodeType.NewScanPackage |
            BlankBarcodeType.OldScanPackage |
            BlankBarcodeType.Registration |
            BlankBarcodeType.Work)
            .HasFlag(barcodeType));
    }

    /// <summary>
    /// Overwrites the scan's barcode and stamps the change time. The blank type is taken again from
    /// the new barcode, and the subject code from the scan's exam.
    /// </summary>
    public async Task SetBlankNumberAsync(Guid scanId, string barcode)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            var blankInfo = await ctx.Scans
                .Where(s => s.Id == scanId)
                .Select(s => new
                {
                    Scan = s,
                    s.ScanSession.AuditoriumExam.Auditorium.ExamModule.Exam.SubjectCode,
                    s.ScanSession.AuditoriumExamId
                })
                .FirstOrDefaultAsync();

            if (blankInfo is null)
            {
                // The exception message is Russian: it says the image could not be found for this
                // Id.
                throw new InvalidOperationException($"Не удалось получить изображение по Id {scanId}");
            }

            var scan = blankInfo.Scan;
            scan.Ean13 = barcode;
            scan.EanChangeDate = DateTime.Now;
            scan.BlankType = _btService.GetBlankType(barcode);
            scan.SubjectCode = blankInfo.SubjectCode;

            await ctx.SaveChangesAsync();
            // Drops the cached barcode map for this auditorium exam after the save, so the next
            // HasDuplicateAsync reloads it and sees the new barcode.
            _cache.Remove($"scans_{blankInfo.AuditoriumExamId}");
        });
    }

    /// <summary>
    /// Sets the type directly from the chosen value and leaves Ean13 unchanged; the subject code is
    /// reset to the exam's subject.
    /// </summary>
    public async Task SetBlankTypeAsync(Guid scanId, BlankType blankType)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            var blankInfo = await ctx.Scans
                .Where(s => s.Id == scanId)
                .Select(s => new
                {
                    Scan = s,
                    s.ScanSession.AuditoriumExam.Auditorium.ExamModule.Exam.SubjectCode
                })
                .FirstOrDefaultAsync();

            if (blankInfo is null)
            {
                throw new InvalidOperationException($"Не удалось получить изображение по Id {scanId}");
            }

            var scan = blankInfo.Scan;
            scan.EanChangeDate = DateTime.Now;
            scan.BlankType = blankType.Type;
            scan.SubjectCode = blankInfo.SubjectCode;

            await ctx.SaveChangesAsync();
        });
    }

    /// <summary>
    /// The steps must run in this order: exam info and the encoded image bytes are needed before
    /// mapping, and VerifyBlank must set the flags and subject before the entity is added.
    /// </summary>
    public async Task SaveScanAsync(ScannedImage scannedImage)
    {
        var examInfo = await GetExamInfo(scannedImage.ScanSessionId);

        // Both the processed and the original image pass through EncodeDecode with the session id,
        // so readers must apply the same call with the same id.
        scannedImage.Data = _imageService.EncodeDecode(scannedImage.Data, scannedImage.ScanSessionId);
        scannedImage.OriginalData = _imageService.EncodeDecode(scannedImage.OriginalData, scannedImage.ScanSessionId);
        
        var blank = _mapper.Map<Domain.Shared.Entities.ScanMetadata>(scannedImage);

        RecognitionResult? recognitionResult = null;

        // An empty recognition JSON leaves the result null, and VerifyBlank then skips every
        // recognition-based check.
        if (!string.IsNullOrEmpty(scannedImage.RecognitionJson))
        {
            recognitionResult =
                JsonSerializer.Deserialize<RecognitionResult>(scannedImage.RecognitionJson);
        }

        await VerifyBlank(blank, examInfo, recognitionResult);

        await _repository.ExecuteAsync(async ctx =>
        {
            // Counts every scan, deleted ones included, in all sessions of the auditorium exam
            // that owns this scan's session. The new scan gets the next number: with 7 existing
            // scans, Order becomes 8.
            var count = await ctx.ScanAuditoriumExams
                .Where(sae => sae.ScanSessions.Any(ss => ss.Id == blank.ScanSessionId))
                .SelectMany(sae => sae.ScanSessions)
                .SelectMany(s => s.Scans)
                .CountAsync();

            blank.Order = ++count;
            // Milliseconds from the recorded scan time to this moment, cast to int.
            blank.TimeOfProcessing = (int)(DateTime.Now - blank.ScanTime).TotalMilliseconds;

            await ctx.Scans.AddAsync(blank);

            await ctx.SaveChangesAsync();
        });
    }

    /// <summary>
    /// Runs verification again on a scan that is already stored, for example once recognition has
    /// finished. ignoreQrNotFound is true, so a missing QR does not add NoCodeField here.
    /// </summary>
    public async Task UpdateScanAsync(Guid scanId, string? recognitionJson)
    {
        RecognitionResult? recognitionResult = null;

        if (!string.IsNullOrEmpty(recognitionJson))
        {
            recognitionResult = JsonSerializer.Deserialize<RecognitionResult>(recognitionJson);
        }

        await _repository.ExecuteAsync(async ctx =>
        {
            // FirstAsync throws if the id does not exist. ScanFile is included because the
            // recognition fields are written onto it below.
            var scan = await ctx.Scans
                .Include(s => s.ScanFile)
                .FirstAsync(s => s.Id == scanId);

            var examInfo = await GetExamInfo(scan.ScanSessionId);

            // VerifyBlank ORs new flags into BadFormatType and never clears any, so flags set when
            // the scan was saved stay in place.
            await VerifyBlank(scan, examInfo, recognitionResult, true);

            // Recognition text and completion time are stored only when JSON was supplied;
            // otherwise the existing values stay.
            if (!string.IsNullOrEmpty(recognitionJson))
            {
                scan.ScanFile.RecognitionCompletedTime = DateTime.Now;
                scan.ScanFile.RecognitionJson = recognitionJson;
            }

            await ctx.SaveChangesAsync();
        });
    }

    public async Task SetFormTypeAsync(Guid scanId, FormType type)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            // A form code of 0 ends the call before any database access, so nothing changes.
            if (type.Code == 0)
            {
                return;
            }

            var scan = await ctx.Scans
                .Where(s => s.Id == scanId)
                .FirstOrDefaultAsync();

            if (scan is null)
            {
                throw new InvalidOperationException($"Не удалось получить изображение по Id {scanId}");
            }

            // Marks the scan as a Form. The numeric code is cast straight to FormStationCodes, and
            // the page count and page number come from the form type.
            scan.EanChangeDate = DateTime.Now;
            scan.BlankType = BlankBarcodeType.Form;
            scan.BlankSubType = (FormStationCodes)type.Code;
            scan.PageCount = type.PageCount;
            scan.PageNo = type.PageNumber;
            await ctx.SaveChangesAsync();
        });
    }

    /// <summary>
    /// Logs each distinct scanner vendor and model pair across all scan sessions, sorted by vendor
    /// and then model, as one JSON array.
    /// </summary>
    public async Task LogUsedScannerAsync()
    {
        var scanners = await _repository.ExecuteAsync(ctx =>
        {
            return ctx.ScanSessions
                .Select(ss => new UsedScanner { Vendor = ss.ScannerVendor, Model = ss.ScannerModel })
                .Distinct()
                .OrderBy(s => s.Vendor)
                .ThenBy(s => s.Model)
                .ToListAsync();
        });

        if (scanners.Any())
        {
            var json = JsonSerializer.Serialize(scanners);
            _logger.LogInformation($"used scanners: {json}");
        }
        else
        {
            _logger.LogInformation("no used scanners.");
        }
    }

    /// <summary>
    /// Returns the decoded bytes of a file whose scan is not deleted, or null when no such file
    /// exists.
    /// </summary>
    public async Task<ScanFile?> GetScanFileAsync(Guid id)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var scan = await ctx.ScanFiles
                .Where(f => !f.ScanMetadata.IsDeleted)
                .Where(f => f.Id == id)
                .Select(f => new { f.Data, f.ContentType, f.ScanMetadata.ScanSessionId })
                .FirstOrDefaultAsync();

            if (scan is not null)
            {
                _logger.LogInformation($"decode scan file by {scan.ScanSessionId}.");

                var decoded = _imageService.EncodeDecode(scan.Data, scan.ScanSessionId);

                return new ScanFile
                {
                    ContentType = scan.ContentType,
                    Data = decoded
                };
            }

            return null;
        });
    }

    /// <summary>
    /// Reuses GetScanFileAsync, so cropping works on decoded bytes. A missing file returns null
    /// with no crop.
    /// </summary>
    public async Task<ScanFile?> GetCroppedScanFileAsync(Guid id, CropImageInput input)
    {
        var scanFile = await GetScanFileAsync(id);

        if (scanFile is not null)
        {
            var crop = await _imageService.CropImageAsync(scanFile.Data, scanFile.ContentType, input.X, input.Y, input.Width, input.Height);
            scanFile.Data = crop;
        }

        return scanFile;
    }

    /// <summary>
    /// Converts the decoded image to TIFF; returns null when the file is missing or its scan is
    /// deleted.
    /// </summary>
    public async Task<byte[]?> ConvertToTiffAsync(Guid id)
    {
        var scanFile = await GetScanFileAsync(id);
        if (scanFile is not null)
        {
            return await _imageService.ConvertToTiffAsync(scanFile.Data);
        }

        return null;
    }

    /// <summary>
    /// Counts scans, deleted ones included. The examId argument is compared with the auditorium's
    /// ExamModuleId.
    /// </summary>
    public async Task<int> GetScansCountAsync(int examId, int auditoriumCode)
    {
        return await _repository.ExecuteAsync(ctx =>
        {
            return ctx.Scans
                .Where(s => s.ScanSession.AuditoriumExam.Auditorium.ExamModuleId == examId &&
                            s.ScanSession.AuditoriumExam.Auditorium.Code == auditoriumCode)
                .CountAsync();
        });
    }

    /// <summary>
    /// Applies client-supplied order numbers, then lets the sorting service rebuild sequence and
    /// next-blank data for the affected auditorium exam.
    /// </summary>
    public async Task ChangeScansOrderAsync(List<ScanOrder> orders)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            var ids = orders.Select(o => o.Id).ToList();
            var scans = await ctx.Scans
                .Where(s => ids.Contains(s.Id))
                .ToListAsync();

            // The join skips orders whose id matched no stored scan. It is used only for its side
            // effect of writing Order onto the tracked entities.
            scans = scans.Join(orders, s => s.Id, o => o.Id, (s, o) =>
                {
                    s.Order = o.Order;
                    return s;
                })
                .ToList();

            ctx.Scans.UpdateRange(scans);
            await ctx.SaveChangesAsync();

            // Only the auditorium exam of the first matching scan is re-sequenced, so all ids are
            // expected to belong to the same auditorium exam.
            if (scans.Any())
            {
                var scanAuditoriumExamId = await ctx.Scans
                    .Where(s => ids.Contains(s.Id))
                    .Select(s => s.ScanSession.AuditoriumExamId)
                    .FirstAsync();

                await UpdateNotFoundNextBlank(ctx, scanAuditoriumExamId);
            }
        });
    }

    /// <summary>
    /// The angle is absolute. The image is rotated by the difference from the stored rotation:
    /// stored 90 and requested 180 rotates by 90.
    /// </summary>
    public async Task ChangeScanRotationAsync(Guid id, int angle)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            var scan = await ctx.Scans
                .Include(s => s.ScanFile)
                .FirstOrDefaultAsync(s => s.Id == id);

            // An unknown id returns quietly without any change.
            if (scan is null)
            {
                return;
            }

            var rotationAngle = angle - scan.Rotation;

            // The bytes are decoded, rotated and encoded again with the same session id, so they
            // stay readable by GetScanFileAsync.
            var decodedBytes = _imageService.EncodeDecode(scan.ScanFile.Data, scan.ScanSessionId);

            //повращать независимо от второго
            var rotatedFullBytes = await _imageService.RotateAsync(decodedBytes, rotationAngle, scan.ScanFile.ContentType);

            scan.ScanFile.Data = _imageService.EncodeDecode(rotatedFullBytes, scan.ScanSessionId);
            scan.Rotation = angle;
            await ctx.SaveChangesAsync();
        });
    }

    /// <summary>
    /// Re-sequences every non-deleted scan of an auditorium exam. Auditoriums other than Staff are
    /// fully sorted first, and their next-blank links are updated afterwards.
    /// </summary>
    public async Task SortAsync(int scanAuditoriumExamId)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            // FirstAsync throws if the auditorium exam does not exist.
            var audCode = await ctx.ScanAuditoriumExams
                .Where(sae => sae.Id == scanAuditoriumExamId)
                .Select(sae => sae.Auditorium.Code)
                .FirstAsync();

            var scans = await ctx.Scans
                .Where(s => !s.IsDeleted)
                .Where(s => s.ScanSession.AuditoriumExamId == scanAuditoriumExamId)
                .ToListAsync();

            //если в аудитории печати, бланков с ошибками нет, поэтому их не требуется сортировать
            if (audCode != (int)AuditoriumCodes.Staff)
            {
                scans = _sortingService.Sort(scans);
            }

            // ChangeSequence runs in every case, after the optional sort, so Order follows the
            // final list order.
            _sortingService.ChangeSequence(scans);
            if (audCode != (int)AuditoriumCodes.Staff)
            {
                _sortingService.UpdateNotFoundNextBlank(scans);
            }

            ctx.UpdateRange(scans);
            await ctx.SaveChangesAsync();
        });
    }

    /// <summary>
    /// With includeDeleted false, a session is returned only if it has at least one non-deleted
    /// scan, so sessions with no scans are dropped as well. Its loaded Scans collection still holds
    /// deleted scans.
    /// </summary>
    public async Task<List<ScanSession>> GetSessionsAsync(int scanAuditoriumExamId, bool includeDeleted = false)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var sessions = await ctx.ScanSessions
                .Include(ss => ss.AuditoriumExam.Auditorium)
                .Include(ss => ss.Scans)
                .Where(ss => ss.AuditoriumExamId == scanAuditoriumExamId)
                .Where(ss => includeDeleted || ss.Scans.Any(s => s.IsDeleted == false))
                .ToListAsync();

            return _mapper.Map<List<Contracts.Models.ScanSession>>(sessions);
        });
    }

    /// <summary>
    /// Returns the scanning time span of one exam module across non-deleted auditorium exams,
    /// leaving out the Test auditorium, or null when there is no session.
    /// </summary>
    public async Task<ScanSessionInfo> GetSessionInfoAsync(int examModuleId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // A session without an End uses its latest scan time instead. The earliest Start and
            // the latest End over all matching sessions form the span.
            var session = await ctx.ScanSessions
                .Where(ss => ss.AuditoriumExam.IsDeleted == false)
                .Where(ss => ss.AuditoriumExam.Auditorium.ExamModuleId == examModuleId)
                .Where(ss => ss.AuditoriumExam.Auditorium.Code != (int)AuditoriumCodes.Test)
                .Select(ss => new
                {
                    ss.AuditoriumExam.Auditorium.ExamModuleId,
                    Start = ss.Start,
                    End = ss.End ?? ss.Scans
                        .Select(s => s.ScanTime)
                        .OrderByDescending(s => s)
                        .FirstOrDefault()
                })
                .GroupBy(ss => ss.ExamModuleId)
                .Select(ss => new ScanSessionInfo
                {
                    BeginScan = ss.Min(s => s.Start),
                    EndScan = ss.Max(s => s.End)
                })
                .FirstOrDefaultAsync();


            return session;
        });
    }

    /// <summary>
    /// Only scans that already have a BadFormatType flag take the comment; ids of scans without
    /// errors are skipped without notice.
    /// </summary>
    public async Task SetCommentAsync(string comment, List<Guid> ids)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            var scans = await ctx.Scans
                .Where(s => ids.Contains(s.Id))
                .Where(s => s.BadFormatType != BadFormatType.Undefined)
                .ToListAsync();

            if (!scans.Any())
            {
                return;
            }

            scans.ForEach(i =>
            {
                i.Comment = comment;
            });

            await ctx.SaveChangesAsync();
        });
    }

    /// <summary>
    /// Returns the entities themselves, not mapped models, with their file data. The original file
    /// is loaded only when includeOriginal is set.
    /// </summary>
    public async Task<List<ScanMetadata>> GetDomainScansAsync(int scanAuditoriumExamId, bool includeOriginal = false, bool includeDeleted = false)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var scans = ctx.Scans
                .Include(s => s.ScanFile)
                .Where(s => s.ScanSession.AuditoriumExamId == scanAuditoriumExamId)
                .Where(s => includeDeleted || !s.IsDeleted);

            if (includeOriginal)
            {
                scans = scans.Include(s => s.OriginalScanFile);
            }

            return await scans.ToListAsync();
        });
    }

    /// <summary>
    /// Заполнить информацию для данного скана.
    /// </summary>
    /// <param name="scanId">Идентификатор скана.</param>
    /// <returns>Информация о сканировании.</returns>
    public async Task<ScanInfo> GetScanInfoAsync(Guid scanId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var scanInfo = await ctx.Scans
                .Where(s => s.Id == scanId)
                .Select(s => new ScanInfo
                {
                    SubjectCode = s.SubjectCode,
                    PageNo = s.PageNo,
                    BlankType = s.BlankType,
                    BlankSubType = s.BlankSubType
                })
                .FirstOrDefaultAsync();

            // The exception is thrown for a missing id. Deleted scans are not filtered out here.
            if (scanInfo is null)
            {
                throw new InvalidOperationException($"Scan not found by id {scanId}.");
            }

            return scanInfo;
        });
    }

    /// <summary>
    /// Shared by ChangeScansOrderAsync. It reloads the non-deleted scans by their new Order so the
    /// sorting service works on the sequence the client asked for.
    /// </summary>
    private async Task UpdateNotFoundNextBlank(ScanDbContext ctx, int scanAuditoriumExamId)
    {
        var scans = await ctx.Scans
            .Where(s => !s.IsDeleted)
            .Where(s => s.ScanSession.AuditoriumExamId == scanAuditoriumExamId)
            .OrderBy(s => s.Order)
            .ToListAsync();

        _sortingService.ChangeSequence(scans);
        _sortingService.UpdateNotFoundNextBlank(scans);

        await ctx.SaveChangesAsync();
    }

    /// <summary>
    /// Changes the blank in place and saves nothing; the caller's context saves. Flags are added
    /// with |=, so earlier BadFormatType bits are kept.
    /// </summary>
    private async Task VerifyBlank(ScanMetadata blank, ScanExamInfo examInfo, 
        RecognitionResult? recognitionResult, bool ignoreQrNotFound = false)
    {
        // Read before any checks. It is only used to fill NextBlankEan13 when that is still empty.
        var nextBlankBarcode = ParseNextBlankEan13(recognitionResult);

        var subject = (await _scheduleManager.GetSubjectsAsync())
            .FirstOrDefault(s => s.SubjectCode == examInfo.SubjectCode);

        if (subject is null)
        {
            // The exception message is Russian: it says the schedule has no subject with this
            // code.
            throw new InvalidOperationException($"В расписании отуствует предмет с кодом {examInfo.SubjectCode}.");
        }

        // In the Staff auditorium an unrecognised blank is treated as a Form and then handled by
        // the Form branch below.
        if (blank.BlankType == BlankBarcodeType.Unknown
            && examInfo.AuditoriumCode == (int)AuditoriumCodes.Staff)
        {
            blank.BlankType = BlankBarcodeType.Form;
        }


        //проверка на панели кодов
        if ((BlankBarcodeType.NewScanPackage |
             BlankBarcodeType.OldScanPackage |
             BlankBarcodeType.Registration |
             BlankBarcodeType.Work).HasFlag(blank.BlankType))
        {
            // A QR without a barcode flags a missing barcode field. A missing QR flags a missing
            // code field, unless the caller set ignoreQrNotFound.
            if (string.IsNullOrEmpty(blank.Ean13) && !string.IsNullOrEmpty(blank.QrCode))
            {
                blank.BadFormatType |= BadFormatType.NoBarcodeField;
            }

            if (string.IsNullOrEmpty(blank.QrCode) && !ignoreQrNotFound)
            {
                blank.BadFormatType |= BadFormatType.NoCodeField;
            }

            // A blank type the subject does not allow clears the subject code to 0 and is flagged
            // as a mismatch. QR checks run only for allowed types.
            var allowedBlankTypes = _blankConfiguration.GetAllowedBlankTypes(subject);

            //проверка типа бланка, не можем визуализировать QrCode, если она битая.
            if (!allowedBlankTypes.HasFlag(blank.BlankType))
            {
                blank.SubjectCode = 0;
                blank.BadFormatType |= BadFormatType.BlankTypeMismatch;
            }
            else
            {
                if (!string.IsNullOrEmpty(blank.QrCode))
                {
                    // On success the decoded subject is applied first. It is then either flagged
                    // as a mismatch, or replaced by the exam's subject when it matches or the
                    // blank is a NewScanPackage.
                    if (_blankQrVerificationService.Verify(blank.QrCode, examInfo, out var result))
                    {
                        blank.SubjectCode = result.SubjectCode;

                        if (blank.BlankType != BlankBarcodeType.NewScanPackage &&
                            result.SubjectCode != subject.SubjectCode)
                        {
                            blank.BadFormatType |= BadFormatType.BlankTypeMismatch;
                        }
                        else
                        {
                            blank.SubjectCode = examInfo.SubjectCode;
                        }

                        if (blank.BlankType != BlankBarcodeType.NewScanPackage)
                        {
                            // For types other than NewScanPackage, region and station from the QR
                            // must equal the exam's values; otherwise StationDataMismatch is set.
                            if (result.RegionCode != examInfo.RegionCode ||
                                result.StationCode != examInfo.StationCode)
                            {
                                blank.BadFormatType |= BadFormatType.StationDataMismatch;
                            }
                        }

                        // Only written modules compare the computer hash from the QR with this
                        // machine's hash, ignoring case. If the hash cannot be read, the error is
                        // logged and no flag is set.
                        if (blank.BlankType != BlankBarcodeType.NewScanPackage &&
                            examInfo.ModuleType == ModuleType.Written)
                        {
                            try
                            {
                                var stationUniqueHash = await _computerInfoService.GetComputerUniqueHashAsync();
                                if (!string.Equals(stationUniqueHash, result.StationGuid,
                                        StringComparison.OrdinalIgnoreCase))
                                {
                                    blank.BadFormatType |= BadFormatType.ComputerDataMismatch;
                                }
                            }
                            catch (Exception)
                            {
                                _logger.LogError($"Не удалось получить уникальных хэш компьютера.");
                            }
                        }
                    }
                    else
                    {
                        // When verification fails, the subject code is taken from whatever the
                        // verification service put into its out result.
                        blank.SubjectCode = result.SubjectCode;
                    }
                }
                else
                {
                    // A blank with no QR takes the scheduled subject's code.
                    blank.SubjectCode = subject.SubjectCode;
                }

                if (string.IsNullOrEmpty(blank.NextBlankEan13))
                {
                    blank.NextBlankEan13 = nextBlankBarcode;
                }
            }
        }
        else if (blank.BlankType == BlankBarcodeType.Form)
        {
            blank.SubjectCode = subject.SubjectCode;
        }

        // Recognition checks run only for results with a template name. Failed alignment and
        // failed reference points both set NoTemplateFields; a failed recognition sets
        // NotRecognized.
        if (recognitionResult is not null && !string.IsNullOrEmpty(recognitionResult.TemplateName))
        {
            if (!recognitionResult.AlignmentResult)
            {
                blank.BadFormatType |= BadFormatType.NoTemplateFields;
            }

            if (!recognitionResult.Success)
            {
                blank.BadFormatType |= BadFormatType.NotRecognized;
            }

            if (!_referencePointsChecker.Check(recognitionResult))
            {
                blank.BadFormatType |= BadFormatType.NoTemplateFields;
            }
        }
    }

    /// <summary>
    /// Builds exam info for a scan session and caches it with a one-minute sliding lifetime, so
    /// repeated scans from one session skip the database.
    /// </summary>
    private async Task<ScanExamInfo> GetExamInfo(int scanSessionId)
    {
        var key = $"scanSessionIdExamInfo{scanSessionId}";

        if (!_cache.TryGetValue(key, out ScanExamInfo? scanExamInfo))
        {
            scanExamInfo = await _repository.ExecuteAsync(async ctx =>
            {
                // The first Station row is mapped over the projected exam info, so station fields
                // such as region and station codes come from that row. Both FirstAsync calls throw
                // when a row is missing.
                var station = await ctx.Stations.FirstAsync();

                var scanSessionsExam = ctx.ScanSessions
                    .Where(ss => ss.Id == scanSessionId)
                    .Select(ss => ss.AuditoriumExam);

                var info = await _mapper.ProjectTo<ScanExamInfo>(scanSessionsExam)
                    .FirstAsync();

                info = _mapper.Map(station, info);

                return info;
            });

            _cache.Set(key, scanExamInfo, new MemoryCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromMinutes(1)));
        }

        return scanExamInfo!;
    }

    /// <summary>
    /// Joins the recognised symbols of the NextBlankNumber field, in Order sequence and with no
    /// separator. For example, symbols ordered 1:"4" and 2:"6" give "46".
    /// </summary>
    private string? ParseNextBlankEan13(RecognitionResult? recognitionResult)
    {
        if (recognitionResult is null)
        {
            return null;
        }

        try
        {
            var splitter = "";
            var letters = recognitionResult?
                .Fields?
                .FirstOrDefault(f => f.Name == "NextBlankNumber")?
                .Symbols
                .OrderBy(s => s.Order)
                .Select(s => s.Value);

            // With no such field the result is an empty string, not null; only a null recognition
            // result or an exception returns null.
            letters ??= new List<string?>();

            return String.Join(splitter, letters);
        }
        catch (Exception ex)
        {
            // Any error while reading the fields is logged, and the next-blank barcode is treated
            // as absent.
            _logger.LogError(ex, "Ошибка чтения результата распознавания");
            return null;
        }
    }
}
