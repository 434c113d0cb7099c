/*
 * Produces exam-station reports: it prints or saves the technical-readiness protocol 0101 as a PDF
 * with a QR code, and writes the exam journal and the technical-readiness act to a given path.
 * Each public method loads the exam module, station, auditorium and related records through
 * injected services and checks what the report needs. It then fills a report model with a fluent
 * Set chain and hands that model to a builder. PrintProtocol0101Async and SaveProtocol0101Async
 * both go through GenerateProtocol0101Async, which adds the QR payload built by GetQrData. No
 * state is kept between calls beyond the injected services.
 */
using Audio.Application.Contracts.Models;
using Audio.Application.Contracts.Services;
using AutoMapper;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Extensions;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using iText.Barcodes.Qrcode;
using Kim.Common.Infrastructure.Enums;
using Kim.Extension;
using Kim.ProtocolEntities.Acts;
using Kim.ProtocolEntities.Items;
using Kim.ProtocolEntities.Protocols;
using Kim.Serializer.Serializer;
using Microsoft.Extensions.Logging;
using PrintAndScan.Application.Contracts.Services;
using Print.Application.Contracts.Enums;
using Print.Application.Contracts.Models;
using Print.Application.Contracts.Services;
using Print.Domain.Shared.Enums;
using PrintKimStatus = Print.Application.Contracts.Enums.PrintKimStatus;
using Print.Domain.Shared.ReportModels;
using Print.Domain.Shared.Reports;
using Reports.Application.Services.PrintProtocol;
using Reports.Application.Services.ReportModel;
using Reports.Domain.Contracts.Services;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Scan.Domain.Shared.Contracts;
using Scan.Domain.Shared.Models.ScanStatistic;
using Scheduler.Core.Async;
using Scheduler.Core.Enums;
using Shared.Application.Contracts.Services;
using Shared.Domain.Contracts;
using Shared.Domain.Contracts.Pdf;
using SymmetricKeys.Application.Contracts.Models;
using SymmetricKeys.Application.Contracts.Services;
using Auditorium = ExamManagement.Application.Contracts.Models.Auditorium;
using ScanAuditoriumInfo = Kim.ProtocolEntities.Items.ScanAuditoriumInfo;
using IReportService = PrintAndScan.Application.Contracts.Services.IReportService;
using IScanService = Scan.Application.Contracts.Services.IScanService;
using ScanSessionInfo = Kim.ProtocolEntities.Items.ScanSessionInfo;
using StatItem = Scan.Domain.Shared.Models.ScanStatistic.StatItem;

namespace PrintAndScan.Application.Services
{
    /// <summary>
    /// Internal implementation of IReportService, registered as scoped; every collaborator arrives
    /// through the constructor and the readonly fields are never reassigned.
    /// </summary>
    internal class ReportService : IReportService
    {
        private readonly IAudioService _audioService;
        private readonly IAuditoriumService _auditoriumService;
        private readonly IComputerInfoService _computerInfoService;
        private readonly IConfigurationService _configService;
        private readonly IEquipmentService _equipmentService;
        private readonly IExamModulesService _examModulesService;
        private readonly IFinishExamService _finishExamService;
        private readonly IInternetPackageService _internetPackageService;
        private readonly ILogger<ReportService> _logger;
        private readonly IMapper _mapper;
        private readonly IPdfBuilder _pdfBuilder;
        private readonly IPrintingService _printingService;
        private readonly IPrintProtocolFactory _printProtocolFactory;
        private readonly IPrintQueueService _printQueueService;
        private readonly IProtocol0101Source _protocol0101Source;
        private readonly IReportBuilder _reportBuilder;
        private readonly IReportModelFactory _reportModelFactory;
        private readonly IScanAuditoriumService _scanAuditoriumService;
        private readonly IScanService _scanService;
        private readonly IScanStatsService _scanStatsService;
        private readonly IBSerializer _serializer;
        private readonly ISettingsService _settingsService;
        private readonly ISoftwareVersionService _softwareVersionService;
        private readonly ISubjectSource _subjectSource;
        private readonly ISymmetricKeyService _symmetricKeyService;
        private readonly ITestPrintInfoService _testPrintInfoService;
        private readonly ITestScanService _testScanService;
        private readonly ITokenCertificateService _tokenCertificateService;

        public ReportService(IPrintingService printingService,
            IConfigurationService configService,
            IComputerInfoService computerInfoService,
            ISoftwareVersionService softwareVersionService,
            ISettingsService settingsService,
            IAudioService audioService,
            ITestPrintInfoService testPrintInfoService,
            ITestScanService testScanService,
            ITokenCertificateService tokenCertificateService,
            IExamModulesService examModulesService,
            ISymmetricKeyService symmetricKeyService,
            IAuditoriumService auditoriumService,
            IScanAuditoriumService scanAuditoriumService,
            IScanService scanService,
            IScanStatsService scanStatsService,
            IEquipmentService equipmentService,
            IInternetPackageService internetPackageService,
            IPrintQueueService printQueueService,
            IReportBuilder reportBuilder,
            IProtocol0101Source protocol0101Source,
            ISubjectSource subjectSource,
            IPrintProtocolFactory printProtocolFactory,
            IPdfBuilder pdfBuilder,
            IBSerializer serializer,
            IFinishExamService finishExamService,
            IReportModelFactory reportModelFactory,
            IMapper mapper,
            ILogger<ReportService> logger)
        {
            _printingService = printingService;
            _configService = configService;
            _computerInfoService = computerInfoService;
            _softwareVersionService = softwareVersionService;
            _settingsService = settingsService;
            _audioService = audioService;
            _testPrintInfoService = testPrintInfoService;
            _testScanService = testScanService;
            _tokenCertificateService = tokenCertificateService;
            _examModulesService = examModulesService;
            _symmetricKeyService = symmetricKeyService;
            _auditoriumService = auditoriumService;
            _scanAuditoriumService = scanAuditoriumService;
            _scanService = scanService;
            _scanStatsService = scanStatsService;
            _equipmentService = equipmentService;
            _internetPackageService = internetPackageService;
            _printQueueService = printQueueService;
            _reportBuilder = reportBuilder;
            _protocol0101Source = protocol0101Source;
            _mapper = mapper;
            _subjectSource = subjectSource;
            _printProtocolFactory = printProtocolFactory;
            _pdfBuilder = pdfBuilder;
            _serializer = serializer;
            _finishExamService = finishExamService;
            _reportModelFactory = reportModelFactory;
            _logger = logger;
        }

        /// <summary>
        /// Builds protocol 0101 for the module and sends it straight to the configured printer as a
        /// single monochrome, high-quality, one-sided portrait copy.
        /// </summary>
        public async Task PrintProtocol0101Async(int examModuleId)
        {
            // Resolved first, so an unconfigured printer fails before any exam data is loaded.
            var printer = await GetPrinterAsync();

            var options = new PrintingOptionsDto
            {
                Color = ColorType.Monochrome,
                Quality = QualityType.High,
                Sides = SidesType.OneSided,
                NumberOfCopies = 1,
                Orientation = OrientationType.Portrait
            };

            var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
            var station = await _settingsService.GetStationAsync();

            // The station is already loaded at this point, but an unknown module id still stops
            // the call before any report generation.
            if (examModule == null)
            {
                throw new InvalidOperationException($"Exam module not found. Id = {examModuleId}");
            }

            var document = await GenerateProtocol0101Async(examModule, station);

            _printingService.Print(printer, options, "Протокол технической готовности", document);
        }

        /// <summary>
        /// Writes the same PDF that PrintProtocol0101Async prints to disk under path, inside a
        /// per-region, station and date export folder that is created on demand.
        /// </summary>
        public async Task SaveProtocol0101Async(int examModuleId, string path)
        {
            var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
            var station = await _settingsService.GetStationAsync();

            if (examModule == null)
            {
                throw new InvalidOperationException($"Exam module not found. Id = {examModuleId}");
            }

            var document = await GenerateProtocol0101Async(examModule, station);
            // Example: with prefix abc, region 7 and station 12, the folder is
            // path/PPE_Export_ABC/07_0012_ followed by the exam date as yyyyMMdd.
            var folder = Path.Combine(path, GetReportFolder(station, examModule));

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            // WriteAllBytesAsync overwrites an existing file of the same name, so saving again
            // replaces the earlier PDF.
            await File.WriteAllBytesAsync(Path.Combine(folder, GetProtocol0101FileName(station, examModule)), document);
        }

        /// <summary>
        /// Checks the prerequisites, fills a Protocol0101ReportModel, renders it and returns the
        /// PDF bytes with the QR code stamped on. Throws InvalidOperationException when a
        /// non-reserve auditorium has no code, when the test print is missing, or when the test
        /// scan is missing or not completed.
        /// </summary>
        public async Task<byte[]> GenerateProtocol0101Async(ExamModule examModule, Station station)
        {
            var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examModule.Id);
            // Reserve auditoriums may lack a code; GetQrData then writes 0000 in its place.
            if (!auditorium.Code.HasValue && !auditorium.IsReserve)
            {
                throw new InvalidOperationException("Не задан код аудитории.");
            }

            var iPack = await _internetPackageService.GetByExamModuleAsync(examModule.Id);

            var testPrint = await _testPrintInfoService.GetAsync(examModule.Id)
                ?? throw new InvalidOperationException("Не выполена тестовая печать.");

            var testScan = await _testScanService.GetTestScanningInfoAsync(examModule.Id);
            // The expression testScan?.Completed != true holds both for a null record and for an
            // incomplete one, so either case throws.
            if (testScan?.Completed != true)
            {
                throw new InvalidOperationException("Не выполено тестовое сканирование.");
            }

            // Not checked here; whatever the service returns goes into the model.
            var magneticReader = await _equipmentService.GetEquipmentAsync(EquipmentType.MagneticReader);

            // Each Set call feeds one source record into the model; the builder then renders from
            // GetModel() using the 0101 report source.
            var reportModel = _reportModelFactory
                .CreateModel<Protocol0101ReportModel>()
                .Set(examModule)
                .Set(station)
                .Set(auditorium)
                .Set(testPrint)
                .Set(testScan)
                .Set(magneticReader)
                .Set(iPack);

            var report = await _reportBuilder.BuildAsync(reportModel.GetModel(), _protocol0101Source);
            // The QR timestamp comes from the model's CreateDate, not from a fresh clock read.
            var qrData = await GetQrData("0101", station, examModule, auditorium, reportModel.CreateDate);

            // The QR is placed on the loaded report with fixed numeric arguments, and then the
            // document is serialized to bytes.
            return _pdfBuilder
                .Load(report)
                .AddQr(qrData, 3, 25, 665)
                .ToByteArray();
        }

        /// <summary>
        /// Collects print and scan results for the module and saves the exam journal, a
        /// PrintProtocol model, to path. Both finish-exam protocols are dereferenced later for
        /// their EndExamReason, so both must exist for the module.
        /// </summary>
        public async Task SaveJournalAsync(int examModuleId, string path)
        {
            var scanProtocol = await _finishExamService.GetExamProtocolAsync(examModuleId, ModuleType.Scanning);
            var printProtocol = await _finishExamService.GetExamProtocolAsync(examModuleId, ModuleType.Printing);

            var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
            var station = await _settingsService.GetStationAsync();
            var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examModuleId);

            if (examModule == null)
            {
                throw new InvalidOperationException($"Exam module not found. Id = {examModuleId}");
            }

            var key = await _symmetricKeyService.GetSymmetricKeyAsync(examModuleId);
            var auditoriums = await _scanAuditoriumService.GetScanAuditoriumsAsync(examModuleId);

            var allScanSessions = new List<ScanSession>();
            var auditoriumInfos = new List<ScanAuditoriumInfo>();
            // Auditoriums are processed in code order, so auditoriumInfos and allScanSessions
            // follow that order.
            foreach (var auditory in auditoriums.OrderBy(a => a.Code))
            {
                var stats = await _scanStatsService.GetStatItemsAsync(auditory.Id);
                var scanSessions = await _scanService.GetSessionsAsync(auditory.Id, false);
                allScanSessions.AddRange(scanSessions);

                var auditoriumInfo = _mapper.Map<ScanAuditoriumInfo>(auditory);
                // This overload maps the stat items onto the existing instance, so values from the
                // first map stay unless the stats mapping overwrites them.
                auditoriumInfo = _mapper.Map<List<StatItem>, ScanAuditoriumInfo>(stats, auditoriumInfo);
                // Earliest session start; with no sessions, FirstOrDefault yields the default
                // value of the property's type.
                auditoriumInfo.StartScan = scanSessions
                    .OrderBy(s => s.StartDateTime)
                    .Select(s => s.StartDateTime)
                    .FirstOrDefault();
                // Latest session end, taken from a descending sort; it likewise falls back to the
                // default value when there are no sessions.
                auditoriumInfo.EndScan = scanSessions
                    .OrderByDescending(s => s.EndDateTime)
                    .Select(s => s.EndDateTime)
                    .FirstOrDefault();
                auditoriumInfos.Add(auditoriumInfo);
            }

            // Only Profile subjects require a magnetic reader; for other subjects the list stays
            // empty and no equipment is demanded.
            var equipmentTypes = new List<EquipmentType>();
            if (examModule.SubjectType == SubjectType.Profile)
            {
                equipmentTypes.Add(EquipmentType.MagneticReader);
            }

            var equipments = await _equipmentService.GetEquipmentAsync(equipmentTypes);
            // Each required type is checked against the loaded equipment with ThrowIfNull before
            // the journal is built.
            foreach (var type in equipmentTypes)
            {
                type.ThrowIfNull(equipments);
            }

            var tokenCert = await _tokenCertificateService.GetTokenCertificateAsync(examModuleId);
            var playbackInfo = await _audioService.GetPlaybackInfoAsync(examModuleId);
            var printMarks = await _printQueueService.GetPrintKimRequestsAsync(examModuleId);

            // Flattens every print request into one entry per used KIM and marks entries from
            // non-main requests as additional prints. A missing page count becomes 0. A missing
            // status-change date falls back to the print date for both the end and status dates.
            // Any status other than Printed or CompletedWithError is reported as Canceled. The
            // certificate fields stay null when there is no token certificate.
            var printedKims = printMarks.SelectMany(i =>
                i.UsedKims.Select(k => new StationPrintEndPrintedKims
                {
                    Name = k.KimNumber,
                    PagesCount = k.PageCount ?? 0,
                    IsAdditionalPrint = !i.IsMain,
                    PrinterName = k.PrinterName,
                    StartPrint = k.PrintDate,
                    EndPrint = k.ChangeStatusDate ?? k.PrintDate,
                    PrintStatus = k.Status == PrintKimStatus.Printed
                        ? PrintDocumentStatus.Printed
                        : k.Status == PrintKimStatus.CompletedWithError
                            ? PrintDocumentStatus.Error
                            : PrintDocumentStatus.Canceled,
                    ContainerSerialNumber = tokenCert?.SerialNumber,
                    CertificateSubject = tokenCert?.RegNumber,
                    ContainerName = tokenCert?.ContainerName,
                    PrintStatusDate = k.ChangeStatusDate ?? k.PrintDate,
                    StatusMessage = k.Status.GetDescription()
                })).ToArray();

            // Both end-exam reasons pass through the mapper, and the scan reason is stored as its
            // integer value. The chain ends in SaveToFileAsync, which writes the journal to path
            // without building an export subfolder.
            var protocolModel = await _printProtocolFactory.CreateModel<PrintProtocol>();
            await protocolModel.Set(examModule)
                .Set(station)
                .Set(_mapper.Map<EndExamReason>(printProtocol.EndExamReason))
                .Set(playbackInfo)
                .Set(printedKims)
                .Set(key)
                .Set(auditorium)
                .Set(equipments)
                .Set(_mapper.Map<CertificateInfo>(tokenCert))
                .SetNoScanReason((int)_mapper.Map<EndExamReason>(scanProtocol.EndExamReason))
                .SetScanSessions(_mapper.Map<List<ScanSessionInfo>>(allScanSessions))
                .SetScanAuditoriums(auditoriumInfos.ToArray())
                .SaveToFileAsync(path);
        }

        /// <summary>
        /// Saves the technical-readiness act to path. Unlike protocol 0101, it demands the printer
        /// and the SNMP print scanner, plus a magnetic reader for Profile subjects, and does not
        /// require a completed test scan.
        /// </summary>
        public async Task SaveTechReadyActAsync(int examModuleId, string path)
        {
            var tokenCert = await _tokenCertificateService.GetTokenCertificateAsync(examModuleId);
            var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
            var station = await _settingsService.GetStationAsync();
            var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examModuleId);

            if (examModule == null)
            {
                throw new InvalidOperationException($"Exam module not found. Id = {examModuleId}");
            }

            var iPack = await _internetPackageService.GetByExamModuleAsync(examModuleId);
            var equipmentTypes = new List<EquipmentType>
            {
                EquipmentType.Printer,
                EquipmentType.PrintSnmpScanner,
            };
            if (examModule.SubjectType == SubjectType.Profile)
            {
                equipmentTypes.Add(EquipmentType.MagneticReader);
            }

            var equipments = await _equipmentService.GetEquipmentAsync(equipmentTypes);
            // Same per-type check as in SaveJournalAsync, here over two or three required types.
            foreach (var t in equipmentTypes)
            {
                t.ThrowIfNull(equipments);
            }

            // Passed to the act as returned, with no completion check.
            var testScan = await _testScanService.GetTestScanningInfoAsync(examModuleId);

            var reportModel = await _printProtocolFactory.CreateModel<ActPrintReport>();
            await reportModel.Set(examModule)
                .Set(station)
                .Set(iPack)
                .Set(auditorium)
                .Set(equipments)
                .Set(testScan)
                .Set(_mapper.Map<CertificateInfo>(tokenCert)).SaveToFileAsync(path);
        }

        /// <summary>
        /// Builds the protocol 0101 file name. Example: prefix abc, region 7, station 12, subject 2
        /// named Math, auditorium 5 and computer 3 give PROTOCOL_PRINT_ABC_07_0012_ followed by the
        /// exam date in yyyyMMdd and then _02-MAT_0005_003.pdf. A reserve module drops the
        /// auditorium part and ends with _Резерв before the extension.
        /// </summary>
        private string GetProtocol0101FileName(Station station, ExamModule examModule)
        {
            var n = !examModule.IsReserve ? $"_{examModule.AuditoriumCode:0000}" : string.Empty;
            // SubjectName[..3] needs at least three characters, otherwise the range throws.
            return $"PROTOCOL_PRINT_{_configService.ReportPrefix.ToUpper()}_{station.RegionCode:00}_{station.StationCode:0000}_{examModule.ExamDate:yyyyMMdd}_{examModule.SubjectCode:00}-{examModule.SubjectName[..3].ToUpper()}{n}_{station.ComputerNumber:000}{(examModule.IsReserve ? "_Резерв" : "")}.pdf";
        }

        /// <summary>
        /// Virtual so that a derived class can change the export folder layout; by default the
        /// region_station_date folder is nested under PPE_Export_ and the upper-cased prefix.
        /// </summary>
        protected virtual string GetReportFolder(Station station, ExamModule examModule)
        {
            return Path.Combine($"PPE_Export_{_configService.ReportPrefix.ToUpper()}", $"{station.RegionCode:00}_{station.StationCode:0000}_{examModule.ExamDate:yyyyMMdd}");
        }

        /// <summary>
        /// Builds the numeric QR payload in this order: form code, a variant digit, the literal
        /// 0101, the exam date as MMdd, then subject (2 digits), region (2), station (4) and
        /// auditorium code (4), followed by a literal 0 and the timestamp as MMddHH.
        /// </summary>
        private async Task<string> GetQrData(string formCode, Station station, ExamModule examModule, Auditorium auditorium, DateTime now)
        {
            // First throws InvalidOperationException if no subject matches the module's subject
            // code.
            var subject = (await _subjectSource.GetSubjectsAsync()).First(s => s.SubjectCode == examModule.SubjectCode);
            // The variant digit is 1 for either A-or-B blank set type and 0 for any other type.
            var varCode = subject.BlankSetType == BlankSetType.BlankSetAOrB || subject.BlankSetType == BlankSetType.ThreeAnswersBlankSetAOrB ? "1" : "0";

            // Example: subject 2, region 7, station 12 and a null auditorium code give the segment
            // 020700120000 right after the exam MMdd.
            return $"{formCode}{varCode}0101{examModule.ExamDate:MMdd}{examModule.SubjectCode:00}{station.RegionCode:00}{station.StationCode:0000}{auditorium.Code ?? 0:0000}0{now:MMddHH}";
        }

        /// <summary>
        /// Loads the printer equipment and maps it to the DTO that the printing service takes.
        /// Throws when no printer is configured.
        /// </summary>
        private async Task<PrinterDto> GetPrinterAsync()
        {
            var equipment = await _equipmentService.GetEquipmentAsync(EquipmentType.Printer)
                ?? throw new InvalidOperationException("Принтер не настроен");

            return _mapper.Map<PrinterDto>(equipment);
        }
    }
}
