/*
 * Handles the scanner test page. It ensures a printable test page exists in the user's Documents
 * folder, and it stores and reads back test scans of that page. ProcessImageAsync reads the
 * scanned file and rejects empty or badly formatted images. It reads barcodes, rotates the image
 * when the blank type is known, then saves a TestScan row recording whether barcode and QR codes
 * were found. The caller then marks that row as successful or not through SaveTestPageScanAsync.
 * GetTestScanResultAsync later returns only rows marked successful, while GetImageAsync returns
 * the newest row regardless of outcome. Scanner equipment settings are read and written through
 * the equipment service.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using Kim.Common.Infrastructure.Enums;
using Kim.Extension;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Repository.Ef;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Scan.Domain.Shared.Contracts.BarcodeReader;
using Scan.Domain.Shared.Contracts.BlankTypeDetector;
using Scan.Domain.Shared.Contracts.ProcessImage;
using Scan.Domain.Shared.Contracts.TestPage;
using Scan.Domain.Shared.Enums;
using Scan.Ef;
using Shared.Application.Contracts.Services;
using BlankTypeEnum = Kim.Common.Infrastructure.Enums.BlankBarcodeType;

namespace Scan.Application.Services;

internal class TestPageScanService : ITestPageScanService
{
    private readonly IBarcodeReaderService _bcReaderService;
    private readonly IEquipmentService _equipmentService;
    private readonly ITestPageSource _testPageSource;
    private readonly IRepository<ScanDbContext> _repository;
    private readonly IBlankTypeService _blankTypeService;
    private readonly IImageService _imgService;
    private readonly ILogger<TestPageScanService> _logger;
    private readonly IFileSaver _fileSaver;
    private readonly IMapper _mapper;

    public TestPageScanService(
        IRepository<ScanDbContext> repository,
        IBlankTypeService blankTypeService,
        IImageService imgService,
        IBarcodeReaderService bcReaderService,
        IEquipmentService equipmentService,
        ITestPageSource testPageSource,
        ILogger<TestPageScanService> logger,
        IFileSaver fileSaver,
        IMapper mapper,
        IDbContextFactory<ScanDbContext> dbContextFactory
        )
    {
        _repository = repository;
        _blankTypeService = blankTypeService;
        _imgService = imgService;
        _logger = logger;
        _fileSaver = fileSaver;
        _mapper = mapper;
        _bcReaderService = bcReaderService;
        _equipmentService = equipmentService;
        _testPageSource = testPageSource;
    }

    /// <summary>
    /// Returns the newest scan for this scanner that was marked successful, or null when there is
    /// none.
    /// </summary>
    public async Task<TestScanResult> GetTestScanResultAsync(string scannerName)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // ProjectTo translates the mapping into the query, so only the fields TestScanResult
            // needs are read from the database.
            var entity = await _mapper.ProjectTo<TestScanResult>(ctx.TestScans
                .Where(c => c.ScannerName == scannerName &&
                    c.Success)
                .OrderByDescending(c => c.ScanDate))
                .FirstOrDefaultAsync();

            return entity;
        });
    }

    public async Task<TestScanResult> ProcessImageAsync(TestScanProcessImageInput input)
    {
        await Task.Delay(1000);
        _logger.LogInformation("start processing file " + input.FileName);

        // FileShare.None locks the file while it is read, and DeleteOnClose removes it from disk
        // when the stream is disposed at the end of this method, whether processing succeeds or
        // throws.
        await using var fs = new FileStream(input.FileName, FileMode.Open, FileAccess.Read, FileShare.None, 4096, FileOptions.DeleteOnClose);
        var contentType = _imgService.GetContentType(input.FileName);
        var buffer = new byte[fs.Length];
        await fs.ReadAsync(buffer, 0, (int)fs.Length).ConfigureAwait(false);

        // The emptiness check runs before the format check, so a blank scan is reported as empty
        // rather than as a format error.
        if (await _imgService.IsEmpty(buffer))
        {
            _logger.LogInformation("Empty image detected.");
            throw new InvalidOperationException("Отсканировано пустое изображение.");
        }

        var error = await _imgService.CheckImageFormatAsync(buffer);
        if (error != BadFormatType.None)
        {
            _logger.LogError($"Image is {error}.");
            // The user-facing message is the description attached to the BadFormatType value.
            throw new InvalidOperationException(error.GetDescription());
        }

        _logger.LogInformation("detecting barcodes");
        var barcodes = await _bcReaderService.FindBarcodeAsync(buffer);

        // Rotation is skipped when the blank type is Unknown or BlankA; every other parsed type is
        // rotated using the barcodes found on the unrotated image.
        var blankType = _blankTypeService.Parse(barcodes.ToList());
        if (blankType.Type != BlankTypeEnum.Unknown && blankType.Type != BlankTypeEnum.BlankA)
        {
            _logger.LogInformation("auto rotate image");
            buffer = await _imgService.AutoRotateImageAsync(buffer, contentType, barcodes, blankType.Type, blankType.SubType);
        }

        return await _repository.ExecuteAsync(async ctx =>
        {
            // A code counts as detected only if at least one barcode of that type was read with
            // status OK; barcodes with other statuses are ignored.
            var bdetected = barcodes.Any(b => b.Type == BarcodeType.Standard &&
                b.Status == BarcodeStatus.OK);
            var qrdetected = barcodes.Any(b => b.Type == BarcodeType.QR &&
                b.Status == BarcodeStatus.OK);

            // The stored image is the rotated buffer when rotation ran. Success is not set here;
            // it is recorded later by SaveTestPageScanAsync.
            var entity = new Scan.Domain.Shared.Entities.TestScan
            {
                ScanDate = DateTime.Now,
                BarcodeDetected = bdetected,
                QrDetected = qrdetected,
                ScannerDisplayName = input.ScannerDisplayName,
                ScannerName = input.ScannerName,
                Data = buffer,
                ContentType = contentType,
            };
            await ctx.TestScans.AddAsync(entity);
            await ctx.SaveChangesAsync();
            return _mapper.Map<Scan.Application.Contracts.Models.TestScanResult>(entity);
        });
    }

    public async Task<Scan.Application.Contracts.Models.Scanner> GetScannerAsync()
    {
        var entity=await _equipmentService.GetEquipmentAsync(EquipmentType.Scanner);
        return _mapper.Map<Scan.Application.Contracts.Models.Scanner>(entity);
    }

    public async Task SaveScannerAsync(Scan.Application.Contracts.Models.Scanner scanner)
    {
        var equipment=_mapper.Map<Equipment>(scanner);
        await _equipmentService.SaveEquipmentAsync(equipment);
    }

    /// <summary>
    /// Unlike GetTestScanResultAsync, this does not filter on Success, so it returns the latest
    /// scan for the scanner even if it failed, or null.
    /// </summary>
    public async Task<ScanFile> GetImageAsync(string scannerName)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var entity = await _mapper.ProjectTo<ScanFile>(ctx.TestScans
                .Where(c => c.ScannerName == scannerName)
                .OrderByDescending(c => c.ScanDate))
                .FirstOrDefaultAsync();

            return entity;
        });
    }

    /// <summary>
    /// The returned FileInfo holds the folder path, not the PDF path. The page is fetched and
    /// written only when the PDF is missing, so an existing file is never refreshed.
    /// </summary>
    public async Task<Scan.Application.Contracts.Models.FileInfo> GetTestPagePathAsync()
    {
        var path=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Тестовая печать");
        var fn = Path.Combine(path, "Тестовая_страница.pdf");
        if (!File.Exists(fn))
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            var udt = await _testPageSource.GetTestPage();
            _fileSaver.Save(fn, udt);
        }
        return new() { Path = path };
    }

    public async Task<TestScanResult> SaveTestPageScanAsync(TestScanResult testScan)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // FirstAsync throws if no scan has this Id. Only the Success flag is copied from the
            // input; all other fields keep their stored values.
            var entity = await ctx.TestScans
                .FirstAsync(s => s.Id == testScan.Id);
            entity.Success = testScan.Success;
            await ctx.SaveChangesAsync();
            return _mapper.Map<Scan.Application.Contracts.Models.TestScanResult>(entity);
        });
    }
}
