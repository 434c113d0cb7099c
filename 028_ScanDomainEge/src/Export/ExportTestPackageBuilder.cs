/*
 * Builds a test-blank export package. Scan images are converted to TIFF and written under
 * generated names into a temporary folder. That folder is zipped into the output path. The zip
 * bytes are then wrapped in a serialized DataPackage saved as a .bnk file. Build passes the same
 * timestamp and prefix to SaveImagesToZip, so the .zip and .bnk names differ only in extension.
 * The naming methods read ExamInfo, Auditorium and Scans from the base class, so these must be set
 * before Build runs.
 */
using AutoMapper;
using Data.Transfer.Enities;
using ExamManagement.Domain.Shared.Enums;
using ExamManagement.Domain.Shared.Services;
using Microsoft.Extensions.Logging;
using Scan.Domain.Shared.Contracts.Export;
using Scan.Domain.Shared.Contracts.ProcessImage;
using Scan.Domain.Shared.Entities;
using Shared.Application.Contracts.Services;
using Crypto.Application.Contracts.Services;
using Shared.Domain.Contracts;
using Kim.Common.Infrastructure.Enums;
using Kim.Serializer.Serializer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Scan.Domain.Ege.Export;

/// <summary>
/// Пакет бланков тестирования
/// </summary>
internal class ExportTestPackageBuilder : ExportPackageBuilder, IExportTestPackageBuilder
{
    private readonly IZipHelper _zipHelper;

    public ExportTestPackageBuilder(
        IImageService imgService,
        ICertificatePackageService certificatePackageService,
        IBSerializer serializer,
        IDataPackageSerialiser dataPackageSerializer,
        ICryptoService cryptoService,
        IZipHelper zipHelper,
        IFileSaver fileSaver,
        IMapper mapper,
        ILogger<ExportPackageBuilder> logger) : base(null, null, null, imgService, certificatePackageService, serializer, dataPackageSerializer, cryptoService, fileSaver, mapper, logger)
    {
        _zipHelper = zipHelper;
    }

    public override void Build(string path)
    {
        // One timestamp feeds both file names so they match, while CreateDate below takes its own
        // separate DateTime.Now reading.
        var createDateTime = DateTime.Now;
        var prefix = "BLANK_TEST";
        var zipPath = SaveImagesToZip(createDateTime, prefix, path);

        var package = new DataPackage
        {
            File = TypeFile.BLANK_TEST,
            ExamType = ExamInfo.ExamType,
            SubjectName = ExamInfo.SubjectName,
            SubjectCode = ExamInfo.SubjectCode,
            ExamDate = $"{ExamInfo.ExamDate:dd.MM.yyyy}",
            MsuCode = ExamInfo.MsuCode,
            RegionCode = ExamInfo.RegionCode,
            StationCode = ExamInfo.StationCode,
            CreateDate = DateTime.Now,
            Auditorium =
            [
                new AuditoryPackage
                {
                    AuditoryCode = Auditorium.AuditoriumCode,
                }
            ]
        };

        // The whole archive is loaded into memory and embedded as a single unencrypted zip item;
        // the .zip file stays next to the .bnk.
        var zipFileData = File.ReadAllBytes(zipPath);

        package.DataPackageItem = new List<DataPackageItem>
        {
            new()
            {
                Data = zipFileData,
                IsZip = true,
                WithEncryption = false
            }
        };

        var packageFilePath = Path.Combine(path, GetPackageFileName(createDateTime, prefix, ".bnk"));

        // FileMode.Create overwrites any existing package with the same name.
        using (var packageStream = new FileStream(packageFilePath, FileMode.Create, FileAccess.ReadWrite))
        {
            DataPackageSerializer.Serialize(package, packageStream);
        }
    }

    protected override string GetPackageFileName(DateTime createDateTime, string prefix, string ext)
    {
        // The auditorium part is added for the commission module or for non-reserve exams; only a
        // reserve exam outside the commission module omits it.
        var recordSession = ExamInfo.ModuleType == ModuleType.OUGE_COMMISSION || !ExamInfo.IsReserve
            ? "_" + GetAuditoriumName()
            : string.Empty;

        // Numbers are zero-padded, e.g. region 5 and station 12 give "05_0012", FullWorkCount 7
        // gives "RC07", and subject "math" gives "MAT"; a subject name shorter than three
        // characters makes Substring throw.
        var fileName = $"{prefix}_{ExamTypeToString(ExamInfo.ExamType)}_" +
            $"{ExamInfo.RegionCode:00}_" +
            $"{ExamInfo.StationCode:0000}_" +
            $"{ExamInfo.ExamDate:yyyyMMdd}_" +
            $"{ExamInfo.SubjectCode:00}-" +
            $"{ExamInfo.SubjectName.Substring(0, 3).ToUpper()}_" +
            $"AC01_" +
            $"RC{Auditorium.FullWorkCount:00}{recordSession}_" +
            $"{ExamInfo.ComputerNumber:000}" +
            $"{(ExamInfo.IsReserve ? "_Резерв" : string.Empty)}_" +
            $"{createDateTime:yyyyMMdd_HHmmss}{ext}";

        return fileName;
    }

    protected override string GenerateScanFileName(int order, ScanMetadata scanMetadata, string fileExt)
    {
        // Unlike the package name, the date here is ddMMyyyy, and the order is padded to three
        // digits, e.g. 4 becomes "004".
        return $"{ExamTypeToString(ExamInfo.ExamType)}_" +
            $"{ExamInfo.StationCode:0000}_" +
            $"{GetAuditoriumName()}_" +
            $"{ExamInfo.ExamDate:ddMMyyyy}_" +
            $"{ExamInfo.SubjectCode:00}_" +
            $"{order:000}" +
            $"{fileExt}";
    }

    private string SaveImagesToZip(DateTime createDateTime, string prefix, string path)
    {
        // Временная папка экспорта скан-копий
        var tempFolder = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}");
        // The folder name is a fresh GUID, so separate exports write their images into different
        // folders.
        if (!Directory.Exists(tempFolder))
        {
            Directory.CreateDirectory(tempFolder);
        }

        try
        {
            // Сохранение изображений скан-копий во временную папку
            var count = 0;
            // Scans are sorted by Order but numbered by count from 1, so file numbers stay
            // consecutive even if Order values have gaps.
            foreach (var scan in Scans.OrderBy(s => s.Order))
            {
                count++;
                var fileName = GenerateScanFileName(count, scan, ".tiff");
                var content = DecodeImage(scan.ScanFile.Data, scan.ScanSessionId);
                // The asynchronous conversion is awaited synchronously, so the calling thread
                // blocks for each image.
                var image = ImgService.ConvertToTiffAsync(content).GetAwaiter().GetResult();
                FileSaver.Save(Path.Combine(tempFolder, fileName), image);
            }

            // Архивирование
            var fileFullName = Path.Combine(path, GetPackageFileName(createDateTime, prefix, ".zip"));
            _zipHelper.CompressDirectory(tempFolder, fileFullName, null);

            return fileFullName;
        }
        finally
        {
            // Очистка
            Directory.Delete(tempFolder, true);
        }
    }
}
