using System.Text.Json;
using AutoMapper;
using Crypto.Application.Contracts.Services;
using Data.Transfer.Enities;
using Kim.Common.Infrastructure;
using Kim.Common.Infrastructure.Enums;
using Kim.Common.Infrastructure.MetaData;
using Kim.Crypto.Rsa.Exceptions;
using Kim.Extension;
using Kim.Serializer.Serializer;
using ExamManagement.Domain.Shared.Exceptions;
using ExamManagement.Domain.Shared.Services;
using Microsoft.Extensions.Logging;
using Scan.Domain.Extensions;
using Scan.Domain.Shared.Contracts.Export;
using Scan.Domain.Shared.Contracts.ProcessImage;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Entities;
using Scan.Domain.Shared.Extensions;
using Scan.Domain.Shared.Models.Export;
using Scan.Domain.Shared.Models.Recognition;
using Scan.Domain.Utils;
using Scheduler.Core.Enums;
using System.Collections.Concurrent;
using System.Security.Cryptography.X509Certificates;

namespace Scan.Domain.Oge.Export
{
    internal class ExportPackageBuilder : IExportPackageBuilder
    {
        protected readonly IImageService ImgService;

        protected readonly ICertificatePackageService CertificatePackageService;

        protected readonly IMapper Mapper;
        protected readonly ILogger<ExportPackageBuilder> Logger;
        private readonly IBSerializer _serializer;

        protected readonly IDataPackageSerialiser DataPackageSerializer;
        private readonly ICryptoService _cryptoService;

        /// <summary>
        /// Set only by IncludeOriginalScanImage, and stays false otherwise.
        /// </summary>
        protected bool _includeOriginalScanImage;

        /// <summary>
        /// Supplies the auditorium code for metadata, file names and the summary, and the expected
        /// and actual counts for CreateAuditoryPackages.
        /// </summary>
        protected Auditorium Auditorium;

        /// <summary>
        /// When non-empty, this name replaces the code-based auditorium name in generated file
        /// names (see GetAuditoriumName).
        /// </summary>
        protected string AuditoriumName;

        protected List<AuditoriumLog> ChangeLog;

        protected ExamInfo ExamInfo;
        /// <summary>
        /// Enumerated twice, once in Build's Parallel.ForEach and once in CreateAuditoryPackages,
        /// so a lazy sequence is evaluated twice.
        /// </summary>
        protected IEnumerable<ScanMetadata> Scans;

        public ExportPackageBuilder(IImageService imgService,
                                    ICertificatePackageService certificatePackageService,
                                    IBSerializer serializer,
                                    IDataPackageSerialiser dataPackageSerializer,
                                    ICryptoService cryptoService,
                                    IMapper mapper,
                                    ILogger<ExportPackageBuilder> logger)
        {
            ImgService = imgService;
            CertificatePackageService = certificatePackageService;
            Mapper = mapper;
            _serializer = serializer;
            DataPackageSerializer = dataPackageSerializer;
            _cryptoService = cryptoService;
            Logger = logger;
        }

        /// <summary>
        /// Each setter returns this same instance so calls can chain, and calling a setter again
        /// overwrites the earlier value.
        /// </summary>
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

        public virtual void Build(string path)
        {
            // Blocks synchronously on the async call. A null or empty certificate list stops the
            // export before any scan is processed.
            var certs = CertificatePackageService.GetCertificatesAsync().GetAwaiter().GetResult();
            if (certs?.Any() != true)
            {
                throw new InvalidOperationException("Выполните загрузку пакета с сертификатами специалистов РЦОИ и повторите экспорт с использованием токена ОГЭ.");
            }

            var tokenCert = _cryptoService.GetCertificate();
            // Every loaded certificate must use the same key algorithm as the token's certificate,
            // and all mismatching certificates are passed to the exception together.
            var certWDifferentAlgoritm = certs.Where(x => x.GetKeyAlgorithm() != tokenCert.GetKeyAlgorithm()).ToList();
            if (certWDifferentAlgoritm.Any())
            {
                throw new CertificatePackageKeyAlgorithmException(certWDifferentAlgoritm);
            }

            // A unique temporary directory under the system temp path is removed in the finally
            // block whether the export succeeds or fails.
            var tempPath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}");

            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            string filepath;
            try
            {
            var dps = new List<DataPackageItem>();

            // The dictionary is concurrent because CreatePackageItem runs on several threads at
            // once. TryAdd drops a scan whose key is already present, so equal keys yield a single
            // item.
            var multiTiffInAuditory = new ConcurrentDictionary<ScanMetadata, MultiTiff>();
            Parallel.ForEach(Scans, scan =>
            {
                var multiTiffItem = CreatePackageItem(scan);
                multiTiffInAuditory.TryAdd(scan, multiTiffItem);
            });

            // Parallel completion order is arbitrary, so items are sorted by Order before
            // serializing. Scans with orders 3, 1, 2 that finish in that sequence are still
            // written as 1, 2, 3. Deleted scans stay in this array with IsDeleted set.
            var multiTiffBytes = _serializer.SerializeAsync(multiTiffInAuditory.OrderBy(i => i.Key.Order).Select(i => i.Value)
                                                                               .ToArray())
                                            .GetAwaiter()
                                            .GetResult();
            byte[] encryptedMultiTiffBytes;
            try
            {
                // The whole serialized array is encrypted in one call with the loaded certificate
                // list. An EncryptMessageException becomes a generic InvalidOperationException
                // without logging. Any other exception is logged and rethrown with its original
                // stack.
                encryptedMultiTiffBytes = _cryptoService.EncryptMessage(multiTiffBytes, certs);
            }
            catch (EncryptMessageException)
            {
                throw new InvalidOperationException("В процессе экспорта произошла ошибка!");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Ошибка при шифровании пакета.");
                throw;
            }

            // A null result from encryption is also treated as a failed export.
            if (encryptedMultiTiffBytes == null)
            {
                throw new Exception("В процессе экспорта произошла ошибка!");
            }

            // The package holds exactly one data item for the auditorium and subject, marked as
            // encrypted.
            var dp = new DataPackageItem()
            {
                Data = encryptedMultiTiffBytes,
                AuditoryCode = Auditorium.AuditoriumCode,
                SubjectCode = ExamInfo.SubjectCode,
                FileName = $@"Аудитория:{Auditorium.AuditoriumCode} Предмет:{ExamInfo.SubjectCode}",
                WithEncryption = true
            };

            dps.Add(dp);

            var bnkPackage = CreateDataPackage();
            bnkPackage.DataPackageItem = dps;


            var targetDir = GetTargetDir(path);
            var createDateTime = DateTime.Now;
            // The timestamp in the name comes from local time taken here, separately from
            // CreateDate inside CreateDataPackage.
            filepath = Path.Combine(targetDir, GetPackageFileName(createDateTime, "BLANK", "bnk"));

            // The using declaration disposes the stream at the end of the try block. The file is
            // therefore flushed and closed before the length check below.
            using var fs = new FileStream(filepath, FileMode.Create, FileAccess.ReadWrite);
            DataPackageSerializer.Serialize(bnkPackage, fs);
            Logger.LogInformation("Export " + filepath + " completed!");
            }
            finally
            {
            // A failed cleanup is only logged, so it neither masks the export result nor replaces
            // an exception already in flight.
            try
            {
                Directory.Delete(tempPath, true);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Ошибка удаления временной папки экспорта");
            }
            }

            // Reached only when the try block completed. An output file with zero length is
            // reported as a FileLoadException.
            var fi = new FileInfo(filepath);
            if (fi.Length == 0)
            {
                throw new FileLoadException("File length is zero.");
            }
        }

        /// <summary>
        /// Path.Combine with one argument returns it unchanged. The directory is created when
        /// missing, and the same path is returned.
        /// </summary>
        protected string GetTargetDir(string path)
        {
            var targetDir = Path.Combine(path);
            if (!Directory.Exists(targetDir))
            {
                Directory.CreateDirectory(targetDir);
            }

            return targetDir;
        }

        /// <summary>
        /// Runs concurrently for each scan and only reads the shared ExamInfo and Auditorium
        /// fields.
        /// </summary>
        private MultiTiff CreatePackageItem(ScanMetadata scan)
        {
            RecognitionResult recognitionResult = null;

            // Without recognition JSON the result stays null. The counts below then become 0, the
            // HasFio and signature flags false, and ParticipantDeleted and ParticipantNotFinished
            // null.
            if (!string.IsNullOrEmpty(scan.ScanFile.RecognitionJson))
            {
                recognitionResult = JsonSerializer.Deserialize<RecognitionResult>(scan.ScanFile.RecognitionJson);
            }

            // The stored bytes are decoded with the scan session id as key and then converted to
            // TIFF.
            var decodedImage = DecodeImage(scan.ScanFile.Data, scan.ScanSessionId);
            var img = ImgService.ConvertToTiffAsync(decodedImage).GetAwaiter().GetResult();
            var secret = GetImageSecret(scan);

            // Создание пакета данных для отправки
            var multiTiff = new MultiTiff
            {
                BlankType = (int)scan.BlankType,
                BytesTiff = img.Concat(BitConverter.GetBytes((long)Convert.ToDouble(secret))).ToArray()
            };

            // Field names are matched by regex. Change1 to Change9 count toward
            // ReplacementNumbersCount and ChangeB1 to ChangeB9 toward ReplacementValuesCount,
            // while B1 to B99 feed FilledFieldsBCount, and a field counts only when it has
            // symbols. CodeStation pads to four digits (12 becomes 0012). CompletedTime adds
            // TimeOfProcessing as microseconds.
            var metadata = new MetaDataTiff
            {
                ImageId = scan.Id,
                IsDeleted = scan.IsDeleted,
                HasOtherVersions = false,
                CodeStation = $"{ExamInfo.StationCode:0000}",
                WaveCode = 2,
                QrCode = scan.QrCode,
                Barcode = scan.GetEan13(),
                AudiotryNumber = Auditorium.AuditoriumCode,
                ReplacementNumbersCount = recognitionResult?.FindFields(@"^Change[0-9]{1}$").Count(f => f.Symbols.Count > 0) ?? 0,
                ReplacementValuesCount = recognitionResult?.FindFields(@"^ChangeB[0-9]{1}$").Count(f => f.Symbols.Count > 0) ?? 0,
                ParticipantDeleted = recognitionResult?.FindField("RemovedFromExam")?.Symbols.Any(s => s.Value == "1"),
                ParticipantNotFinished = recognitionResult?.FindField("NotFinishedExam")?.Symbols.Any(s => s.Value == "1"),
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
                FieldsBConfidence = -1,
                WritingSquarePercent = null,
                LowFieldsBConfidence = false,
                LinkedBarcode = scan.NextBlankEan13,
                NextSheetBarcodeRectangle = new RectangleProto(),
                FilledFieldsBCount = recognitionResult?.FindFields(@"^B[0-9]{1,2}$").Count(f => f.Symbols.Count > 0) ?? 0,
                HasFio = recognitionResult?.FindFields(f => new List<string> { "Name", "Surname", "SecondName" }.Contains(f.Name))
                                      .SelectMany(f => f.Symbols)
                                      .Any() ?? false,
                HasSignatureParticipant = recognitionResult?.FindField("SignatureParticipant")?.Symbols.Any() ?? false,
                HasSignatureOrganizer = recognitionResult?.FindField("SignatureOrganizer")?.Symbols.Any() ?? false,
                SpecifiedReplacementCount = 0,
                AbbyBlankType = (int)GetAbbyBlankType(scan)
            };

            multiTiff.MetaData = metadata;

            return multiTiff;
        }

        /// <summary>
        /// An overridable hook whose default passes the bytes and key to ImgService.EncodeDecode.
        /// </summary>
        protected virtual byte[] DecodeImage(byte[] img, int key)
        {
            return ImgService.EncodeDecode(img, key);
        }

        /// <summary>
        /// The name is made of the prefix and the upper-cased exam type, then region (2 digits) and
        /// station (4 digits). Next come the exam date, subject code and the first three letters of
        /// the subject name in capitals, then RC with the work count. The auditorium name, computer
        /// number (3 digits), an optional reserve suffix and the timestamp follow. A subject name
        /// shorter than three characters makes Substring throw.
        /// </summary>
        protected virtual string GetPackageFileName(DateTime createDateTime, string prefix, string ext)
        {
            return
                $@"{prefix}_{ExamTypeToString(ExamInfo.ExamType)}_{ExamInfo.RegionCode:00}_{ExamInfo.StationCode:0000}_{ExamInfo.ExamDate:yyyyMMdd}_{ExamInfo.SubjectCode:00}-{ExamInfo.SubjectName.Substring(0, 3).ToUpper()}_AC01_RC{Auditorium.FullWorkCount:00}_{GetAuditoriumName()}_{ExamInfo.ComputerNumber:000}{(ExamInfo.IsReserve ? "_Резерв" : string.Empty)}_{createDateTime:yyyyMMdd_HHmmss}.{ext}";
        }

        /// <summary>
        /// Order is padded to three digits, so 7 becomes 007, and the given extension is appended
        /// directly.
        /// </summary>
        protected virtual string GenerateScanFileName(int order, ScanMetadata scanMetadata, string fileExt)
        {
            return
                $@"{ExamTypeToString(ExamInfo.ExamType)}_{ExamInfo.StationCode:0000}_{GetAuditoriumName()}_{ExamInfo.ExamDate:ddMMyyyy}_{ExamInfo.SubjectCode:00}_{order:000}{fileExt}";
        }

        /// <summary>
        /// Same pattern as GenerateScanFileName, with a fixed suffix and a png extension.
        /// </summary>
        protected virtual string GenerateOriginalScanFileName(int order, ScanMetadata scanMetadata)
        {
            return
                $@"{ExamTypeToString(ExamInfo.ExamType)}_{ExamInfo.StationCode:0000}_{GetAuditoriumName()}_{ExamInfo.ExamDate:ddMMyyyy}_{ExamInfo.SubjectCode:00}_{order:000}_originalimage.png";
        }

        /// <summary>
        /// HasFlag is true when every bit of BlankType is set in the combined mask. Listed barcode
        /// types return their own value, and all other types return the blank subtype.
        /// </summary>
        protected int GetBlankCode(ScanMetadata scanMetadata)
        {
            return (BlankBarcodeType.Regular
                  | BlankBarcodeType.Additional
                  | BlankBarcodeType.OrgSpec
                  | BlankBarcodeType.OrgSpecList2
                  | BlankBarcodeType.AdditionalList2).HasFlag(scanMetadata.BlankType)
                       ? (int)scanMetadata.BlankType
                       : (int)scanMetadata.BlankSubType;
        }

        /// <summary>
        /// A non-empty AuditoriumName has priority. Otherwise the code is padded to four digits,
        /// except code 7777, which gets a fixed label.
        /// </summary>
        protected string GetAuditoriumName()
        {
            if (!string.IsNullOrEmpty(AuditoriumName))
            {
                return AuditoriumName;
            }

            if (Auditorium.AuditoriumCode != 7777)
            {
                return $"{Auditorium.AuditoriumCode:0000}";
            }

            return "Штаб";
        }

        /// <summary>
        /// Uses the enum member name, so a member named Oge becomes OGE.
        /// </summary>
        protected string ExamTypeToString(ExamType examType)
        {
            return $"{examType}".ToUpper();
        }

        /// <summary>
        /// Any failure is logged in full and rethrown as an InvalidOperationException that carries
        /// only the message.
        /// </summary>
        protected DataPackage CreateDataPackage()
        {
            try
            {
                var auditoryPackages = CreateAuditoryPackages();

                var dataPackage = new DataPackage
                {
                    ExamType = ExamInfo.ExamType,
                    File = TypeFile.File,
                    SubjectName = ExamInfo.SubjectName,
                    SubjectCode = ExamInfo.SubjectCode,
                    ExamDate = $"{ExamInfo.ExamDate:dd.MM.yyyy}",
                    MsuCode = ExamInfo.MsuCode,
                    RegionCode = ExamInfo.RegionCode,
                    StationCode = ExamInfo.StationCode,
                    Auditorium = new List<AuditoryPackageBase> { auditoryPackages },
                    CreateDate = DateTime.Now
                };
                return dataPackage;
            }
            catch (Exception exception)
            {
                Logger.LogError(exception.ToString());
                throw new InvalidOperationException(exception.Message);
            }
        }

        /// <summary>
        /// ScanDocuments leaves out deleted scans and numbers the rest from 1 after sorting,
        /// because the zero-based Select index is pre-incremented. Orders 1, 2 (deleted) and 3
        /// become blank numbers 1 and 2.
        /// </summary>
        private AuditoryPackageBase CreateAuditoryPackages()
        {
            var auditoryPackage = new AuditoryPackage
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
                ScanDocuments = Scans.Where(scan => !scan.IsDeleted)
                                     .OrderBy(scan => scan.Order)
                                     .Select((scan, idx) => new ScanDocumentPackage()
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

            return auditoryPackage;
        }

        /// <summary>
        /// These numeric values are written into the AbbyBlankType metadata field, so the existing
        /// values must keep their numbers.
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

        /// <summary>
        /// Form scans are mapped by subtype. F18 splits by page, with page 1 mapping to Act18Page1
        /// and any other page to Act18Page2. Unlisted types and subtypes map to Undef, which is 0.
        /// </summary>
        private AbbyBlankTypes GetAbbyBlankType(ScanMetadata scan)
        {
            return scan.BlankType switch
            {
                BlankBarcodeType.Regular => AbbyBlankTypes.Reg,
                BlankBarcodeType.Additional => AbbyBlankTypes.Bo1,
                BlankBarcodeType.OrgSpec => AbbyBlankTypes.Bo2List1,
                BlankBarcodeType.OrgSpecList2 => AbbyBlankTypes.Bo2List2,
                BlankBarcodeType.AdditionalList2 => AbbyBlankTypes.BoDop,
                BlankBarcodeType.Form => scan.BlankSubType switch
                {
                    FormStationCodes.Vd1302 => AbbyBlankTypes.Vd1302,
                    FormStationCodes.Vd1303 => AbbyBlankTypes.Vd1303,
                    FormStationCodes.Vd1303K => AbbyBlankTypes.Vd1303K,
                    FormStationCodes.F1204 => AbbyBlankTypes.F1204,
                    FormStationCodes.F18 => scan.PageNo == 1 ? AbbyBlankTypes.Act18Page1 : AbbyBlankTypes.Act18Page2,
                    _ => AbbyBlankTypes.Undef
                },
                _ => AbbyBlankTypes.Undef
            };
        }

        /// <summary>
        /// Returns the scan's EAN-13 barcode, or a fixed 13-digit string when GetEan13 returns
        /// null.
        /// </summary>
        private string GetImageSecret(IFilterable scan)
        {
            return scan.GetEan13() ?? "2999999999991";
        }
    }
}
