/*
 * Builds the encrypted export package for one auditorium's scanned blanks and writes it to disk.
 * The Add* methods and IncludeOriginalScanImage store state on the builder, and Build reads that
 * state in one pass. Build checks the certificates and runs per-scan image work in parallel. It
 * serializes the results in scan order, encrypts them for every loaded certificate and writes the
 * package file. When the ResultsRecognition setting is on, it also writes a password-protected zip
 * of decoded images and recognition JSON. All naming helpers read ExamInfo and Auditorium, so
 * these must be set before Build runs.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;
using AutoMapper;
using Crypto.Application.Contracts.Exceptions;
using Crypto.Application.Contracts.Services;
using Data.Transfer.Enities;
using ExamManagement.Domain.Shared.Services;
using Kim.Common.Infrastructure.Enums;
using Kim.Common.Infrastructure.MetaData;
using Kim.Compress.ZipOptions;
using Kim.Crypto.Gost.Exceptions;
using Kim.Crypto.Interfaces.Exceptions;
using Kim.Extension;
using Kim.Serializer.Serializer;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Scan.Domain.Shared.Contracts.Export;
using Scan.Domain.Shared.Contracts.ProcessImage;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Entities;
using Scan.Domain.Shared.Extensions;
using Scan.Domain.Shared.Models.Export;
using Shared.Application.Contracts.Services;
using Shared.Domain.Contracts;
using Shared.Domain.Extensions;
using static Scan.Domain.Extensions.BarcodeExtension;
using static Scan.Domain.Utils.RecognitionResultExtension;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Scan.Domain.Shared.Models.Recognition;
using Scan.Domain.Shared.Enums;

namespace Scan.Domain.Ege.Export;

/// <summary>
/// Every Add* method returns this for chaining and overwrites any earlier value, so the last call
/// wins.
/// </summary>
internal class ExportPackageBuilder : IExportPackageBuilder
{
    private readonly ICryptoService _cryptoService;
    private readonly IBSerializer _serializer;
    protected readonly ICertificatePackageService CertificatePackageService;
    protected readonly IDataPackageSerialiser DataPackageSerializer;
    private readonly IZipHelper _zipHelper;
    private readonly IZipOptions _zipOptions;
    protected readonly IImageService ImgService;
    protected readonly ILogger<ExportPackageBuilder> Logger;
    protected readonly IMapper Mapper;
    protected bool _includeOriginalScanImage;
    /// <summary>
    /// Read once in the constructor from the ResultsRecognition key; it is false when config is
    /// null or the key is absent, and it decides whether Build also writes the recognition zip.
    /// </summary>
    private readonly bool _includeRecognitionResults;
    protected readonly IFileSaver FileSaver;

    /// <summary>
    /// Auditorium, ExamInfo and Scans are dereferenced without null checks in Build and the naming
    /// helpers, so they must be supplied before Build; AuditoriumName and ChangeLog are optional
    /// and have fallbacks.
    /// </summary>
    protected Auditorium? Auditorium;
    protected string? AuditoriumName;
    protected List<AuditoriumLog>? ChangeLog;
    protected ExamInfo? ExamInfo;
    protected IEnumerable<ScanMetadata>? Scans;

    public ExportPackageBuilder(
        IConfiguration config,
        IZipHelper zipHelper,
        IZipOptions zipOptions,
        IImageService imgService,
        ICertificatePackageService certificatePackageService,
        IBSerializer serializer,
        IDataPackageSerialiser dataPackageSerializer,
        ICryptoService cryptoService,
        IFileSaver fileSaver,
        IMapper mapper,
        ILogger<ExportPackageBuilder> logger
    )
    {
        _includeRecognitionResults = config?.GetValue<bool>("ResultsRecognition") ?? false;
        _zipHelper = zipHelper;
        _zipOptions = zipOptions;
        ImgService = imgService;
        CertificatePackageService = certificatePackageService;
        Mapper = mapper;
        _serializer = serializer;
        DataPackageSerializer = dataPackageSerializer;
        _cryptoService = cryptoService;
        FileSaver = fileSaver;
        Logger = logger;
    }

    public IExportPackageBuilder IncludeOriginalScanImage()
    {
        _includeOriginalScanImage = true;
        return this;
    }

    public IExportPackageBuilder AddExamInfo(ExamInfo examInfo)
    {
        ExamInfo = examInfo;
        return this;
    }

    public IExportPackageBuilder AddAuditoriumInfo(Auditorium auditoriumInfo)
    {
        Auditorium = auditoriumInfo;
        return this;
    }

    public IExportPackageBuilder AddAuditoriumName(string auditoriumCode)
    {
        AuditoriumName = auditoriumCode;
        return this;
    }

    public IExportPackageBuilder AddAuditoriumChangeLog(List<AuditoriumLog> changeLog)
    {
        ChangeLog = changeLog;
        return this;
    }

    public IExportPackageBuilder AddScans(IEnumerable<ScanMetadata> scans)
    {
        Scans = scans;
        return this;
    }

    /// <summary>
    /// Build runs in a fixed order: certificate checks, per-scan conversion, encryption, package
    /// file, then the optional recognition archive. An exception at any step stops the later ones.
    /// </summary>
    public virtual void Build(string path)
    {
        var certificates = CertificatePackageService.GetCertificatesAsync().GetAwaiter().GetResult();
        // Encryption needs at least one recipient certificate, so an empty or missing certificate
        // set stops the export before any work is done.
        if (certificates == null || !certificates.Any())
        {
            throw new InvalidOperationException("Выполните загрузку пакета с сертификатами специалистов РЦОИ и повторите экспорт с использованием токена члена ГЭК.");
        }

        var tokenCert = _cryptoService.GetCertificate();
        // Every package certificate must use the same key algorithm as the token certificate; any
        // mismatch is reported together in one exception rather than failing later inside
        // encryption.
        var invalidKeyAlgCertificates = certificates.Where(x => x.GetKeyAlgorithm() != tokenCert.GetKeyAlgorithm()).ToList();
        if (invalidKeyAlgCertificates.Any())
        {
            throw new CertificatePackageKeyAlgorithmException(invalidKeyAlgCertificates);
        }

        var tmp = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}");
        if (!Directory.Exists(tmp))
        {
            Directory.CreateDirectory(tmp);
        }

        var dataPackageItems = new List<DataPackageItem>();
        // Parallel workers finish in no set order, so results are gathered in a thread-safe
        // dictionary keyed by scan and sorted afterwards; a key that is already present is not
        // added again.
        var multiTiffInAuditory = new ConcurrentDictionary<ScanMetadata, MultiTiff>();
        // Parallel.ForEach throws ArgumentNullException when Scans was never set.
        _ = Parallel.ForEach(Scans, scan =>
        {
            var multiTiff = CreatePackageItem(scan);
            multiTiffInAuditory.TryAdd(scan, multiTiff);
        });

        // Sorting by scan Order before serializing makes the encrypted payload list the images in
        // scan order, whatever order the parallel loop produced them in.
        var bytes = _serializer.SerializeAsync(multiTiffInAuditory.OrderBy(i => i.Key.Order).Select(i => i.Value).ToArray()).GetAwaiter().GetResult();
        byte[] dataEncrypted;
        // AgreeKeyContextException is wrapped without logging, while public-key and session-key
        // failures are logged and wrapped. Any other exception is logged and rethrown unchanged,
        // so its stack trace is kept. The specific catches must stay above the general one.
        try
        {
            dataEncrypted = _cryptoService.EncryptMessage(bytes, certificates);
        }
        catch (AgreeKeyContextException)
        {
            throw new InvalidOperationException("В процессе экспорта произошла ошибка!");
        }
        catch (PublicKeyException ex)
        {
            Logger.LogError(ex, "Ошибка при шифровании пакета.");
            throw new InvalidOperationException("В процессе экспорта произошла ошибка!");
        }
        catch (SessionKeyException ex)
        {
            Logger.LogError(ex, "Ошибка при шифровании пакета.");
            throw new InvalidOperationException("В процессе экспорта произошла ошибка!");
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Ошибка при шифровании пакета.");
            throw;
        }

        if (dataEncrypted == null)
        {
            throw new Exception("В процессе экспорта произошла ошибка!");
        }

        // The encrypted blob is the only item in the package and is tagged with the auditorium and
        // subject codes so the receiver can identify it without decrypting.
        var auditoriumItem = new DataPackageItem
        {
            Data = dataEncrypted,
            AuditoryCode = Auditorium.AuditoriumCode,
            SubjectCode = ExamInfo.SubjectCode,
            FileName = $"Аудитория:{Auditorium.AuditoriumCode} Предмет:{ExamInfo.SubjectCode}",
            WithEncryption = true
        };
        dataPackageItems.Add(auditoriumItem);

        var dataPackage = CreateDataPackage();
        dataPackage.DataPackageItem = dataPackageItems;
        var targetDir = GetTargetDir(path);
        // One timestamp is captured so the package file and the recognition zip get the same
        // date-time suffix in their names.
        var now = DateTime.Now;
        var filePath = Path.Combine(targetDir, GetPackageFileName(now, "BLANK", "bnk"));
        using (var output = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite))
        {
            DataPackageSerializer.Serialize(dataPackage, output);

            // The recognition archive is written while the package file stream is still open, into
            // the same target directory.
            if (_includeRecognitionResults)
            {
                ExportRecognitionResults(now, Scans, targetDir);
            }

            Logger.LogInformation("Export " + filePath + " completed!");
            try
            {
                Directory.Delete(tmp, true);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Ошибка удаления временной папки экспорта");
            }

            // A zero-length package file is treated as a failed export and surfaces as
            // FileLoadException.
            var fi = new FileInfo(filePath);
            if (fi.Length == 0)
            {
                throw new FileLoadException("File length is zero.");
            }
        }
    }

    /// <summary>
    /// Builds a temp folder holding package metadata, each scan's decoded PNG, optional recognition
    /// JSON and an images.json index, then zips it with the recognition-result password into the
    /// target directory.
    /// </summary>
    private void ExportRecognitionResults(DateTime now, IEnumerable<ScanMetadata> scans, string path)
    {
        var tmp = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}");
        if (!Directory.Exists(tmp))
        {
            Directory.CreateDirectory(tmp);
        }

        CreatePackageMetadataJson(now, tmp);
        var imgs = new ImageList();
        // The counter is 1-based and counts every scan after sorting, deleted ones included. It
        // goes into file names and is separate from scan.Order, so orders 3, 7, 9 get counters 1,
        // 2, 3 and names ending _001_, _002_, _003_.
        var order = 0;
        foreach (var scan in scans.OrderBy(s => s.Order))
        {
            order++;
            var fileDecrypted = DecodeImage(scan.ScanFile.Data, scan.ScanSessionId);

            // The MD5 is taken from the decoded bytes, the same bytes saved as the PNG, so the
            // index hash matches the file in the archive.
            var md5 = fileDecrypted.GetMd5Hash();
            // A JSON file name is only produced when the scan has recognition JSON; otherwise
            // RecognizeFileName stays null and no JSON file is written.
            var jsonName = !string.IsNullOrEmpty(scan.ScanFile.RecognitionJson)
                ? GenerateScanFileName(order, scan, ".json")
                : null;
            var info = new ImageInfo
            {
                ImageId = scan.ScanFile.Id,
                BlankTypeCode = (int)scan.BlankType,
                FormStationCode = (int)scan.BlankSubType,
                BadFormatType = (int)scan.BadFormatType,
                Barcode = scan.GetEan13(),
                QrCode = scan.QrCode,
                NextBlankBarcode = scan.NextBlankEan13,
                OrderNumber = scan.Order,
                SubjectCode = scan.SubjectCode,
                AllowSituation = Auditorium.IgnoreNotifications,
                Comment = scan.Comment,
                ScanTime = scan.ScanTime,
                CompletedTime = scan.ScanFile.RecognitionCompletedTime ?? scan.ScanTime,
                ExamDate = ExamInfo.ExamDate,
                StationCode = ExamInfo.StationCode,
                AuditoryNumber = Auditorium.AuditoriumCode,
                FileName = GenerateScanFileName(order, scan, ".png"),
                Md5 = md5,
                RecognizeFileName = jsonName,
                RescanRequestId = null
            };
            imgs.Images.Add(info);

            FileSaver.Save(Path.Combine(tmp, info.FileName), fileDecrypted);
            if (!string.IsNullOrEmpty(jsonName) && !string.IsNullOrEmpty(scan.ScanFile.RecognitionJson))
            {
                FileSaver.Save(Path.Combine(tmp, jsonName), scan.ScanFile.RecognitionJson.ToBytes());
            }
        }

        var imgsJson = imgs.ToJson();
        FileSaver.Save(Path.Combine(tmp, "images.json"), imgsJson.ToBytes());

        var directory = new DirectoryInfo(tmp);
        // Any empty file in the temp folder aborts the export before zipping, so a partial archive
        // is never produced.
        if (directory.GetFiles("*.*", SearchOption.AllDirectories).Any(f => f.Length == 0))
        {
            throw new InvalidOperationException(
                $"Не удалось завершить экспорт. Выполните операцию повторно.");
        }

        var archivePath = Path.Combine(path, GetPackageFileName(now, "BLANK", "zip"));
        _zipHelper.CompressDirectory(tmp, archivePath, _zipOptions.RecognitionResultPassword);

        // A failure to remove the temp folder is only logged, because the archive has already been
        // written by then.
        try
        {
            Directory.Delete(tmp, true);
        }
        catch (Exception e)
        {
            Logger.LogError(e, "Ошибка удаления временной папки экспорта");
        }

        var fi = new FileInfo(archivePath);
        if (fi.Length == 0)
        {
            throw new FileLoadException("File length is zero.");
        }
    }

    /// <summary>
    /// Создание метаданных пакета для диспетчера.
    /// </summary>
    protected virtual void CreatePackageMetadataJson(DateTime now, string tmp)
    {
        // The metadata starts as a mapped copy of ExamInfo and then receives the auditorium, the
        // change log (an empty list when none was added), the result file type and the shared
        // timestamp.
        var packageMetadata = Mapper.Map<PackageMetadata>(ExamInfo);
        packageMetadata.Auditorium = Auditorium;
        packageMetadata.AuditoriumChangeLog = ChangeLog ?? new List<AuditoriumLog>();
        packageMetadata.File = TypeFile.Result;
        packageMetadata.CreateDate = now;
        var metadataJson = packageMetadata.ToJson();
        FileSaver.Save(Path.Combine(tmp, "packagemetadata.json"), metadataJson.ToBytes());
    }

    /// <summary>
    /// Builds the folder PPE_Results_EGE/RR_SSSS_yyyyMMdd under the given path, with the region
    /// padded to two digits and the station to four, and creates it when missing. For example,
    /// region 7 and station 12 give the prefix 07_0012.
    /// </summary>
    protected string GetTargetDir(string path)
    {
        var targetDir = Path.Combine(path, @"PPE_Results_EGE",
            $"{ExamInfo.RegionCode:00}_{ExamInfo.StationCode:0000}_{ExamInfo.ExamDate:yyyyMMdd}");
        if (!Directory.Exists(targetDir))
        {
            Directory.CreateDirectory(targetDir);
        }
        return targetDir;
    }

    /// <summary>
    /// Turns one scan into a MultiTiff. The image is decoded, converted to TIFF and has an 8-byte
    /// barcode value appended, and metadata is derived from the scan, the exam, the auditorium and
    /// the optional recognition result.
    /// </summary>
    private MultiTiff CreatePackageItem(ScanMetadata scan)
    {
        RecognitionResult recognitionResult = null;
        // Recognition JSON is optional; without it the field-based counts below become 0, HasFio
        // and the signature flags become false, and ParticipantDeleted and ParticipantNotFinished
        // become null.
        if (!string.IsNullOrEmpty(scan.ScanFile.RecognitionJson))
        {
            recognitionResult = JsonSerializer.Deserialize<RecognitionResult>(scan.ScanFile.RecognitionJson);
        }
        var fileDecoded = DecodeImage(scan.ScanFile.Data, scan.ScanSessionId);
        var fileTiff = ImgService.ConvertToTiffAsync(fileDecoded).GetAwaiter().GetResult();
        var secret = GetImageSecret(scan);
        var bytesTiff = fileTiff.Concat(BitConverter.GetBytes((long)Convert.ToDouble(secret))).ToArray();

        var meta = new MultiTiff
        {
            BlankType = (int)scan.BlankType,
            BytesTiff = bytesTiff
        };
        var tiffMeta = new MetaDataTiff
        {
            ImageId = scan.Id,
            IsDeleted = scan.IsDeleted,
            HasOtherVersions = false,
            CodeStation = $"{ExamInfo.StationCode:0000}",
            WaveCode = 2,
            QrCode = scan.QrCode,
            Barcode = scan.GetEan13(),
            AudiotryNumber = Auditorium.AuditoriumCode,
            AllowSituation = Auditorium.IgnoreNotifications,
            FormStationCode = (int)scan.BlankSubType,
            BlankType = (int)scan.GetExportBlankType(),
            BadFormatType = (int)scan.BadFormatType,
            Comment = scan.Comment,
            SubjectCode = ExamInfo.SubjectCode,
            Name = ExamInfo.SubjectName.Replace(' ', '_'),
            Date = $"{ExamInfo.ExamDate:dd.MM.yyyy}",
            ScanTime = scan.ScanTime,
            CompletedTime = scan.ScanTime.AddMicroseconds(scan.TimeOfProcessing),
            LinkedBarcode = scan.NextBlankEan13,
            NextSheetBarcodeRectangle = new RectangleProto(),
            SpecifiedReplacementCount = 0,
            ReplacementNumbersCount = recognitionResult?.FindFields(@"^Change[0-9]{1}$").Count(f => f.Symbols.Count > 0) ?? 0,
            ReplacementValuesCount = recognitionResult?.FindFields(@"^ChangeB[0-9]{1}$").Count(f => f.Symbols.Count > 0) ?? 0,
            ParticipantDeleted = recognitionResult?.FindField("RemovedFromExam")?.Symbols.Any(s => s.Value == "1"),
            ParticipantNotFinished = recognitionResult?.FindField("NotFinishedExam")?.Symbols.Any(s => s.Value == "1"),
            FieldsBConfidence = -1,
            WritingSquarePercent = null,
            LowFieldsBConfidence = false,
            FilledFieldsBCount = recognitionResult?.FindFields(@"^B[0-9]{1,2}$").Count(f => f.Symbols.Count > 0) ?? 0,
            HasFio =
                recognitionResult?.FindFields(i => new List<string> { "Name", "Surname", "SecondName" }.Contains(i.Name))
                    .SelectMany(i => i.Symbols).Any() ?? false,
            HasSignatureParticipant = recognitionResult?.FindField("SignatureParticipant")?.Symbols.Any() ?? false,
            HasSignatureOrganizer = recognitionResult?.FindField("SignatureOrganizer")?.Symbols.Any() ?? false,
            AbbyBlankType = (int)GetAbbyBlankType(scan)
        };
        meta.MetaData = tiffMeta;

        return meta;
    }

    /// <summary>
    /// The scan session id is the key for the image service's EncodeDecode; subclasses can override
    /// this to change how stored images are decoded.
    /// </summary>
    protected virtual byte[] DecodeImage(byte[] img, int key)
    {
        return ImgService.EncodeDecode(img, key);
    }

    /// <summary>
    /// The subject part needs a subject name of at least three characters, or Substring throws. A
    /// reserve computer adds a suffix before the timestamp, and the extension is appended last
    /// without other changes.
    /// </summary>
    protected virtual string GetPackageFileName(DateTime createDateTime, string prefix, string ext)
    {
        return $"{prefix}_" +
               $"{ExamTypeToString(ExamInfo.ExamType)}_" +
               $"{ExamInfo.RegionCode:00}_" + // 02
               $"{ExamInfo.StationCode:0000}_" + // 1547
               $"{ExamInfo.ExamDate:yyyyMMdd}_" + // 20200514
               $"{ExamInfo.SubjectCode:00}-{ExamInfo.SubjectName.Substring(0, 3).ToUpper()}_" + // 20-BIO
               $"{GetAuditoriumName()}_" + // 0055
               $"RC{Auditorium.FullWorkCount:00}_" + //RC13
               $"{ExamInfo.ComputerNumber:000}" + // 000
               $"{(ExamInfo.IsReserve ? "_Резерв" : string.Empty)}" +
               $"_{createDateTime:yyyyMMdd_HHmmss}" +
               $".{ext}";
    }

    /// <summary>
    /// Scan file names share the exam, station, auditorium, date and subject parts, then the
    /// 3-digit order counter and the blank code. For example, order 5 with blank code 2 ends in
    /// _005_2.png.
    /// </summary>
    protected virtual string GenerateScanFileName(int order, ScanMetadata scanMetadata, string fileExt)
    {
        return $"{ExamTypeToString(ExamInfo.ExamType)}_" +
               $"{ExamInfo.StationCode:0000}_" +
               $"{GetAuditoriumName()}_" +
               $"{ExamInfo.ExamDate:ddMMyyyy}_" +
               $"{ExamInfo.SubjectCode:00}_" +
               $"{order:000}_" +
               $"{GetBlankCode(scanMetadata)}" +
               $"{fileExt}";
    }

    protected virtual string GenerateOriginalScanFileName(int order, ScanMetadata scanMetadata)
    {
        return $"{ExamTypeToString(ExamInfo.ExamType)}_" +
               $"{ExamInfo.StationCode:0000}_" +
               $"{GetAuditoriumName()}_" +
               $"{ExamInfo.ExamDate:ddMMyyyy}_" +
               $"{ExamInfo.SubjectCode:00}_" +
               $"{order:000}_" +
               "originalimage.png";
    }

    /// <summary>
    /// HasFlag is true when every bit of the blank type is inside the fixed mask. Those types keep
    /// their own code, and all others fall back to the subtype code.
    /// </summary>
    protected int GetBlankCode(ScanMetadata scanMetadata)
    {
        return ((BlankBarcodeType)47).HasFlag(scanMetadata.BlankType)
            ? (int)scanMetadata.BlankType
            : (int)scanMetadata.BlankSubType;
    }

    /// <summary>
    /// An explicitly added name takes priority. Otherwise the staff auditorium code gets a fixed
    /// label and any other code is padded to four digits, so 55 becomes 0055.
    /// </summary>
    protected string GetAuditoriumName()
    {
        return !string.IsNullOrEmpty(AuditoriumName)
            ? AuditoriumName
            : Auditorium.AuditoriumCode == (int)AuditoriumCodes.Staff
                ? "Штаб"
                : $"{Auditorium.AuditoriumCode:0000}";
    }

    /// <summary>
    /// Преобразует вариант экзамена в строку согласно требованиям экспорта.
    /// </summary>
    protected string ExamTypeToString(Scheduler.Core.Enums.ExamType examType)
    {
        // Uses the enum member's name, upper-cased, not its numeric value.
        return $"{examType}".ToUpper();
    }

    /// <summary>
    /// Создает пакет данных.
    /// </summary>
    protected DataPackage CreateDataPackage()
    {
        // Any failure while assembling the package is logged in full and rethrown as
        // InvalidOperationException carrying only the message. CreateDate here reads the clock
        // again, separately from the timestamp used for file names.
        try
        {
            var auditoriumPackage = CreateAuditoryPackages();

            var dataPackage = new DataPackage
            {
                ExamType = ExamInfo.ExamType,
                File = TypeFile.Result,
                SubjectName = ExamInfo.SubjectName,
                SubjectCode = ExamInfo.SubjectCode,
                ExamDate = $"{ExamInfo.ExamDate:dd.MM.yyyy}",
                MsuCode = ExamInfo.MsuCode,
                RegionCode = ExamInfo.RegionCode,
                StationCode = ExamInfo.StationCode,
                Auditorium = new List<AuditoryPackageBase> { auditoriumPackage },
                CreateDate = DateTime.Now
            };

            return dataPackage;
        }
        catch (Exception e)
        {
            Logger.LogError(e.ToString());
            throw new InvalidOperationException(e.Message);
        }
    }

    /// <summary>
    /// Builds the single auditorium record with expected blank counts copied from Auditorium and a
    /// document list of non-deleted scans in Order.
    /// </summary>
    private AuditoryPackageBase CreateAuditoryPackages()
    {
        var auditoriumPackage = new AuditoryPackage
        {
            AuditoryCode = Auditorium.AuditoriumCode,
            BrExpected = Auditorium.ExpectedReg,
            A1Expected = Auditorium.ExpectedA1,
            A2Sh1Expected = Auditorium.ExpectedA2Sh1,
            A2Sh2Expected = Auditorium.ExpectedA2Sh2,
            DopExpected = Auditorium.ExpectedDop,
            ParticipantCount = Auditorium.ParticipantCount,
            Absence = Auditorium.Absence,
            Aborted = Auditorium.Aborted,
            Deleted = Auditorium.Deleted,
            ScanDocuments = Scans.Where(scan => !scan.IsDeleted).OrderBy(scan => scan.Order).Select((scan, idx) => new ScanDocumentPackage
                {
                    BlankNumber = ++idx,
                    DocName = scan.GetBlankName(),
                    DocType = scan.GetExportBlankType(),
                    HasBadFormat = scan.BadFormatType != BadFormatType.None,
                    SubjectCode = scan.SubjectCode,
                    CurrentRotation = scan.Rotation
                })
                .ToList()
        };
        return auditoriumPackage;
    }

    /// <summary>
    /// Maps barcode blank types to the numeric codes written into the TIFF metadata. The oral-score
    /// blank is further split by its form subtype, and one subtype is also split by page. Any
    /// unmatched type or subtype yields Undef.
    /// </summary>
    private AbbyBlankTypes GetAbbyBlankType(ScanMetadata scan)
    {
        switch (scan.BlankType)
        {
            case BlankBarcodeType.RegQr: return AbbyBlankTypes.Reg;
            case BlankBarcodeType.BlankResponse: return AbbyBlankTypes.Bo1;
            case BlankBarcodeType.BlankResponse2Page1: return AbbyBlankTypes.Bo2List1;
            case BlankBarcodeType.BlankResponse2Page2Reverse: return AbbyBlankTypes.Bo2List2;
            case BlankBarcodeType.ExtraBlankResponse: return AbbyBlankTypes.BoDop;
            case BlankBarcodeType.OralScore:
                switch (scan.BlankSubType)
                {
                    case FormStationCodes._1302: return AbbyBlankTypes.Vd1302;
                    case FormStationCodes._13031: return AbbyBlankTypes.Vd1303;
                    case FormStationCodes._13033: return AbbyBlankTypes.Vd1303K;
                    case FormStationCodes._12_04_09: return AbbyBlankTypes.F1204;
                    // Only PageNo 1 maps to the first act page; every other page number maps to
                    // the second.
                    case FormStationCodes._13_02_02: return scan.PageNo == 1 ? AbbyBlankTypes.Act18Page1 : AbbyBlankTypes.Act18Page2;
                    default: return AbbyBlankTypes.Undef;
                }
            default: return AbbyBlankTypes.Undef;
        }
    }

    /// <summary>
    /// Falls back to a fixed 13-digit string when the scan has no EAN-13, so the appended TIFF
    /// suffix can always be computed.
    /// </summary>
    private string GetImageSecret(IFilterable scan)
    {
        return scan.GetEan13() ?? "2999999999991";
    }

    /// <summary>
    /// The numeric values are written as integers into the metadata, so changing them changes the
    /// exported codes; Empty is declared but no branch of GetAbbyBlankType returns it.
    /// </summary>
    private enum AbbyBlankTypes
    {
        Undef = 0,
        Empty = 1,
        Bo1 = 2,
        Bo2List1 = 3,
        Bo2List2 = 4,
        BoDop = 5,
        Reg = 6,
        Vd1302 = 7,
        Vd1303 = 8,
        Act18Page1 = 9,
        Act18Page2 = 10,
        F1204 = 11,
        Vd1303K = 12
    }
}
