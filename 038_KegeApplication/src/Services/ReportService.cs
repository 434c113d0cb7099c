/*
 * Turns an exam module's data into report files and printouts for one exam station. There are four
 * outputs: the technical readiness act, the 0103 readiness protocol PDF, the end-of-exam protocol
 * PDF and the exam journal. Each public method first collects data from the injected services,
 * passing only the exam module id. It then runs a builder or a report model through the report
 * builder and the PDF builder, and either saves the bytes under a station and date folder or sends
 * them to the configured printer. Whether a KIM was ever started for the module, checked in the
 * KegeKims table, decides which end-of-exam protocol is produced. The repository is queried
 * directly only for the KIM and its tasks; all other data comes from the services.
 */
using System.IO;
using Kege.Application.Contracts.Enums;
using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Models.Export.CoverDocs;
using Kege.Application.Contracts.Models.Software;
using Kege.Application.Contracts.Services;
using Kege.Domain.Shared.Entities;
using Kege.Domain.Shared.Extensions;
using Kim.Common.Infrastructure.Entities;
using Kim.ProtocolEntities;
using Kim.ProtocolEntities.Acts;
using Kim.ProtocolEntities.Extensions;
using Kim.ProtocolEntities.Protocols;
using Print.Application.Contracts.Models;
using Print.Application.Contracts.Services;
using Print.Domain.Shared.Enums;
using Microsoft.EntityFrameworkCore;
using Kege.Domain.Shared.Services;
using Kege.Domain.Shared.Extensions;
using Kege.Domain.Shared.Models.Export;
using Kege.Domain.Shared.Reports;
using Kege.Ef;
using Scheduler.Core.Async;
using Shared.Domain.Contracts.Pdf;
using Kege.Domain.Shared.Models.Reportsl;
using Kim.ProtocolEntities.Items;
using Reports.Application.Models;
using Kege.Domain.Shared.Models.Reports;
using Kege.Domain.Shared.Models;
using Shared.Application.Contracts.Enums;
using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;
using Shared.Domain.Contracts;
using AutoMapper;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using Kim.Entities;
using Kim.Extension;
using Kim.ProtocolEntities.Acts;
using Kim.Serializer.Serializer;
using Reports.Application.Services.ReportModel;
using Reports.Domain.Contracts.Services;
using Repository.Ef;
using Scheduler.Core.Async;
using Shared.Domain.Contracts;
using Shared.Domain.Contracts.Pdf;
using SymmetricKeys.Application.Contracts.Services;
using ExamInfo = Kege.Domain.Shared.Models.Export.ExamInfo;
using IReportService = Kege.Application.Contracts.Services.IReportService;

namespace Kege.Application.Services
{
    /// <summary>
    /// Stateless apart from its injected services, so each call gathers fresh data; the protected
    /// members and the virtual GetReportFolder let a derived class reuse the printer lookup and
    /// change the export folder layout.
    /// </summary>
    internal class ReportService : IReportService
    {
        private readonly IAuditoriumService _auditoriumService;
        private readonly ICertificatePackageService _certificatePackageService;
        private readonly IComputerInfoService _computerInfoService;
        private readonly IExamModulesService _examModulesService;
        private readonly IInternetPackageService _internetPackageService;
        private readonly IMapper _mapper;
        private readonly IBSerializer _serializer;
        private readonly IFileSaver _fileSaver;
        private readonly ISettingsService _settingsService;
        private readonly IConfigurationService _configurationService;
        private readonly ISoftwareVersionService _softwareVersionService;
        private readonly ITokenCertificateService _tokenCertificateService;
        private readonly ITechReadyActBuilder _techReadyActBuilder;
        private readonly IKegeSoftware _kegeSoftware;
        private readonly IReportModelFactory _reportModelFactory;
        private readonly IReportBuilder _reportBuilder;
        private readonly IProtocol0103Source _protocol0103Source;
        private readonly IProtocol0103AttachmentSource _protocol0103AttachmentSource;
        private readonly IProtocolKSource _protocolKSource;
        private readonly IProtocolK01Source _protocolK01Source;
        private readonly IWorkingDirectoryService _workingDirectoryService;
        private readonly IKegeTechKimService _techKimService;
        private readonly IPassportService _passportService;
        private readonly IEquipmentService _equipmentService;
        private readonly IFinishExamService _finishExamService;
        private readonly ISymmetricKeyService _symmetricKeyService;
        private readonly IJournalBuilder _journalBuilder;
        /// <summary>
        /// Used only for read-only queries on KegeKims, to load the latest started KIM with its
        /// tasks and answers and to test whether any KIM was started.
        /// </summary>
        private readonly IRepository<KegeDbContext> _repository;
        protected readonly IKegePdfBuilder _pdfBuilder;
        protected readonly ISubjectSource _subjectSource;
        protected readonly IPrintingService _printingService;

        /// <summary>
        /// Only stores its dependencies; no data is fetched until a public method runs.
        /// </summary>
        public ReportService(
            IConfigurationService configurationService,
            ISoftwareVersionService softwareVersionService,
            ITokenCertificateService tokenCertificateService,
            ICertificatePackageService certificatePackageService,
            IComputerInfoService computerInfoService,
            ISettingsService settingsService,
            IExamModulesService examModulesService,
            IAuditoriumService auditoriumService,
            IInternetPackageService internetPackageService,
            IBSerializer serializer,
            IMapper mapper,
            ITechReadyActBuilder techReadyActBuilder,
            IFileSaver fileSaver,
            IKegeSoftware kegeSoftware,
            IReportModelFactory reportModelFactory,
            IReportBuilder reportBuilder,
            IKegePdfBuilder pdfBuilder,
            ISubjectSource subjectSource,
            IProtocol0103Source protocol0103Source,
            IWorkingDirectoryService workingDirectoryService,
            IKegeTechKimService techKimService,
            IPassportService passportService,
            IProtocol0103AttachmentSource protocol0103AttachmentSource,
            IEquipmentService equipmentService,
            IPrintingService printingService,
            IFinishExamService finishExamService,
            ISymmetricKeyService symmetricKeyService,
            IJournalBuilder journalBuilder,
            IRepository<KegeDbContext> repository,
            IProtocolKSource protocolKSource,
            IProtocolK01Source protocolK01Source)
        {
            _configurationService = configurationService;
            _softwareVersionService = softwareVersionService;
            _tokenCertificateService = tokenCertificateService;
            _certificatePackageService = certificatePackageService;
            _computerInfoService = computerInfoService;
            _settingsService = settingsService;
            _examModulesService = examModulesService;
            _auditoriumService = auditoriumService;
            _internetPackageService = internetPackageService;
            _serializer = serializer;
            _mapper = mapper;
            _techReadyActBuilder = techReadyActBuilder;
            _fileSaver = fileSaver;
            _kegeSoftware = kegeSoftware;
            _reportModelFactory = reportModelFactory;
            _reportBuilder = reportBuilder;
            _pdfBuilder = pdfBuilder;
            _subjectSource = subjectSource;
            _protocol0103Source = protocol0103Source;
            _workingDirectoryService = workingDirectoryService;
            _techKimService = techKimService;
            _passportService = passportService;
            _protocol0103AttachmentSource = protocol0103AttachmentSource;
            _equipmentService = equipmentService;
            _printingService = printingService;
            _finishExamService = finishExamService;
            _symmetricKeyService = symmetricKeyService;
            _journalBuilder = journalBuilder;
            _repository = repository;
            _protocolKSource = protocolKSource;
            _protocolK01Source = protocolK01Source;
        }

        /// <summary>
        /// Builds the readiness act from the app version, the token certificate, the internet
        /// package, the computer identity and info, the certificate package, the exam info, the
        /// passport, the tech KIM and the registered software, then hands it to the private
        /// overload that writes it to disk.
        /// </summary>
        public async Task SaveTechReadyActAsync(int examModuleId, string path)
        {
            var version = _softwareVersionService.Get().Version;
            var tokenCert = await _tokenCertificateService.GetTokenCertificateAsync(examModuleId);
            var iPack = await _internetPackageService.GetByExamModuleAsync(examModuleId);
            var computerUniqueHash = await _computerInfoService.GetComputerUniqueHashAsync();
            var computerUniqueValue = await _computerInfoService.GetComputerUniqueHashValueAsync();
            var computerInfo = await _computerInfoService.GetComputerInfoAsync();
            var certPackage = await _certificatePackageService.GetAsync();
            var examInfo = await GetExamInfo(examModuleId);
            var passportInfo = await _passportService.GetPassportAsync(examModuleId);
            var techKim = await _techKimService.GetAsync(examModuleId);
            var registered = await _kegeSoftware.GetRegisteredSoftware();
            // The passport number combines zero-padded codes: region 7, station 12, subject 5 and
            // computer 3 give "07_0012_<yyyyMMdd>_05-XXX_003", where XXX is the upper-cased first
            // three letters of the subject name. A reserve module adds a suffix. A subject name
            // shorter than three characters makes the range slice throw.
            var passport = new Kim.ProtocolEntities.Items.Passport()
            {
                Number = $"{examInfo.RegionCode:00}_{examInfo.StationCode:0000}_{examInfo.ExamDate:yyyyMMdd}_{examInfo.SubjectCode:00}-{examInfo.SubjectName[..3].ToUpper()}_{examInfo.ComputerNumber:000}{(examInfo.IsReserve ? "_Резерв" : string.Empty)}",
                Region = examInfo.RegionCode,
                StationCode = examInfo.StationCode,
                QualityDisplay = techKim.QualityDisplay ?? "",
                Result = passportInfo.Result ?? "",
                InvenraryNumber = $"{examInfo.ComputerNumber}",
                ComputerInfo = computerInfo
                };
            // Certificate, internet package, certificate package and software lists are converted
            // to the act's own item types through the mapper before being added; the builder
            // produces the ActReport that the private overload serializes.
            var model = _techReadyActBuilder
                .AddAppVersion(version)
                .AddExamInfo(examInfo)
                .AddComputerInfo(computerInfo)
                .AddComputerUniqueHash(computerUniqueHash)
                .AddComputerUniqueValue(computerUniqueValue)
                .AddCertificateInfo(_mapper.Map<CertificateInfo>(tokenCert))
                .AddInternetPackageInfo(_mapper.Map<InternetPackageInfo>(iPack))
                .AddCertPackageInfo(_mapper.Map<CertPackageInfo>(certPackage))
                .AddRegisteredSoftware(_mapper.Map<List<Kim.ProtocolEntities.Items.RegisteredSoftware>>(registered.Software))
                .AddPassport(passport)
                .Build();

            await SaveTechReadyActAsync(model, path);
        }
        /// <summary>
        /// Writes the 0103 protocol PDF under path, then the "PPE_Export_&lt;EXAMTYPE&gt;" folder,
        /// then the region, station and date subfolder, creating any missing directories first.
        /// </summary>
        public async Task SaveProtocol0103Async(int examModuleId, string path)
        {
            var examInfo = await GetExamInfo(examModuleId);

            // Exam info is loaded separately from the PDF generation because it is needed only for
            // the folder and file names.
            var data = await GenerateProtocol0103Async(examModuleId);

            var filePath = Path.Combine(path, GetReportFolder(examInfo));

            Directory.CreateDirectory(filePath);

            var fullName = Path.Combine(filePath, GetProtocol0103FileName(examInfo));

            _fileSaver.Save(fullName, data);
        }

        /// <summary>
        /// Prints the same 0103 PDF that SaveProtocol0103Async saves. It throws
        /// InvalidOperationException before any generation work if no printer equipment is set up.
        /// </summary>
        public async Task PrintProtocol0103Async(int examModuleId)
        {
            var printer = await GetPrinterAsync();
            if (printer == null)
            {
                throw new InvalidOperationException("Принтер не настроен");
            }

            // Fixed settings: one monochrome, high-quality, one-sided portrait copy.
            var options = new PrintingOptionsDto
            {
                Color = ColorType.Monochrome,
                Quality = QualityType.High,
                Sides = SidesType.OneSided,
                NumberOfCopies = 1,
                Orientation = OrientationType.Portrait
            };
            var data = await GenerateProtocol0103Async(examModuleId);

            _printingService.Print(printer, options, "Протокол технической готовности", data);
        }

        /// <summary>
        /// Saves the end-of-exam protocol into the same report folder as the 0103 protocol.
        /// </summary>
        public async Task SaveEndExamProtocolAsync(int examModuleId, EndExamReason endExamReason, string path)
        {
            var examInfo = await GetExamInfo(examModuleId);

            // Генерируем протокол завершения работы или О1
            var data = await (await IsUsedAsync(examModuleId)
                ? GenerateProtocolKAsync(examModuleId)
                : GenerateProtocolK01Async(examModuleId, endExamReason));

            var filePath = Path.Combine(path, GetReportFolder(examInfo));

            Directory.CreateDirectory(filePath);

            var fullName = Path.Combine(filePath, GetEndProtocolFileName(examInfo));

            _fileSaver.Save(fullName, data);
        }

        /// <summary>
        /// Same selection as SaveEndExamProtocolAsync, but the PDF goes to the printer with the
        /// same fixed options as the 0103 print. It throws InvalidOperationException when no
        /// printer is configured.
        /// </summary>
        public async Task PrintEndExamProtocolAsync(int examModuleId, EndExamReason endExamReason)
        {
            var printer = await GetPrinterAsync();
            if (printer == null)
            {
                throw new InvalidOperationException("Принтер не настроен");
            }
            var options = new PrintingOptionsDto
            {
                Color = ColorType.Monochrome,
                Quality = QualityType.High,
                Sides = SidesType.OneSided,
                NumberOfCopies = 1,
                Orientation = OrientationType.Portrait
            };
            // Генерируем протокол завершения работы или О1
            var data = await (await IsUsedAsync(examModuleId)
                ? GenerateProtocolKAsync(examModuleId)
                : GenerateProtocolK01Async(examModuleId, endExamReason));

            _printingService.Print(printer, options, "Протокол использования модуля", data);
        }

        /// <summary>
        /// Pass-through to the PDF builder; the dictionary is handed over unchanged.
        /// </summary>
        public byte[] GenerateKegeCoverDocument(Dictionary<string, KegePackage> collection)
        {
            return _pdfBuilder.GenerateCoverDoc(collection);
        }

        /// <summary>
        /// Builds the exam journal from the app version, the exam info, the end reason, the
        /// computer identity, the key load time, the KIM with its tasks and answers, and
        /// finishType, then serializes it and saves it under the module's report folder.
        /// </summary>
        public async Task SaveJournalAsync(int examModuleId, string path, int finishType)
        {
            var appVersion = _softwareVersionService.Get().Version;
            var examProtocol = await _finishExamService.GetExamProtocolAsync(examModuleId);
            var symmetricKeyInfo = await _symmetricKeyService.GetSymmetricKeyInfoAsync(examModuleId);

            var computerUniqueHash = await _computerInfoService.GetComputerUniqueHashAsync();
            var computerUniqueValue = await _computerInfoService.GetComputerUniqueHashValueAsync();
            var computerInfo = await _computerInfoService.GetComputerInfoAsync();
            // Экзаменационная информация
            var examInfo = await GetExamInfo(examModuleId);
            // With no exam protocol recorded, the journal falls back to EndExamReason.Break. The
            // value is then mapped to the journal's own enum type.
            var endExamReason = examProtocol?.EndExamReason ?? EndExamReason.Break;
            var reason = _mapper.Map<Kim.Common.Infrastructure.Enums.EndExamReason>(endExamReason);
            // Информация о ким
            var kegeKimInfo = await GetKimInfo(examModuleId);

            //Формируем протокол экзамена
            var builder = _journalBuilder
                .AddAppVersion(appVersion)
                .AddExamInfo(examInfo)
                .AddEndExamReason(reason)
                .AddComputerInfo(computerInfo)
                .AddComputerUniqueHash(computerUniqueHash)
                .AddComputerUniqueValue(computerUniqueValue);

            var report = builder
                .AddKeyUploadInfo(symmetricKeyInfo?.Key?.LoadDate) // Время загрузки ключа шифрования
                .AddKimInfo(kegeKimInfo)                           // КИМ
                .AddFinishType(finishType)                         // признак Завершение вручную
                .Build();

            var data = await _serializer.SerializeAsync(report);

            var reportFolder = GetReportFolder(examInfo);

            // The file name comes from the built report and the configured prefix. It is joined
            // under path and the same region, station and date folder used for the protocols.
            var fileName = Path.Combine(path, reportFolder, report.GetReportName(_configurationService.ReportPrefix));

            _fileSaver.Save(fileName, data);
        }

        /// <summary>
        /// Merges three sources into one ExamInfo. The station is mapped first, then the exam
        /// module and the auditorium are mapped onto the same instance, so any member set by a
        /// later source overwrites the earlier value. The exam type always comes from
        /// configuration.
        /// </summary>
        private async Task<ExamInfo> GetExamInfo(int examModuleId)
        {
            var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
            var station = await _settingsService.GetStationAsync();
            var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examModuleId);

            // All three lookups run before this check, so a missing module is reported only after
            // the station and auditorium have been fetched. The exception message includes the id.
            if (examModule == null)
            {
                throw new InvalidOperationException($"Exam module not found. Id = {examModuleId}");
            }

            var examInfo = _mapper.Map<ExamInfo>(station);
            examInfo = _mapper.Map(examModule, examInfo);
            examInfo = _mapper.Map(auditorium, examInfo);
            examInfo.ExamType = _configurationService.ExamType;
            
            return examInfo;
        }

        /// <summary>
        /// Here reportFolder is the base directory. The act itself supplies its subfolder and its
        /// file name from the configured prefix, and the subfolder is created before the serialized
        /// act is written.
        /// </summary>
        private async Task SaveTechReadyActAsync(ActReport act, string reportFolder)
        {
            // Сохраняем отчет о проверке ПЭ
            var directory = Path.Combine(
                reportFolder,
                act.GetReportFolder(_configurationService.ReportPrefix));
            Directory.CreateDirectory(directory);
            var fileName = Path.Combine(
                directory,
                act.GetReportName(_configurationService.ReportPrefix));
            var serializedReport = await _serializer.SerializeAsync(act);

            _fileSaver.Save(fileName, serializedReport);
        }

        /// <summary>
        /// Produces the 0103 PDF in three stages. The main report gets a QR code, a separately
        /// built attachment without a QR code is appended, and page numbers are stamped over the
        /// merged result so numbering runs through both parts. The exam module is not null-checked
        /// here.
        /// </summary>
        private async Task<byte[]> GenerateProtocol0103Async(int examModuleId)
        {
            var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
            var station = await _settingsService.GetStationAsync();
            var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examModule.Id);
            var iPack = await _internetPackageService.GetByExamModuleAsync(examModule.Id);
            var workingDirectory = await _workingDirectoryService.GetWorkingDirectoryAsync();
            var passport = await _passportService.GetPassportAsync(examModule.Id);
            var techKim = await _techKimService.GetAsync(examModuleId);
            var windowsSysData = await _computerInfoService.GetSysDataAsync();
            // Passport data is mapped first and tech KIM data is then mapped onto the same object,
            // so members both supply end up with the tech KIM value.
            var rPassport = _mapper.Map<Reports.Application.Models.Passport>(passport);
            rPassport = _mapper.Map(techKim, rPassport);

            // Each Set call adds one source to the typed model; the working directory contributes
            // only its path string.
            var reportModel = _reportModelFactory.CreateModel<Protocol0103ReportModel>()
                .Set(examModule)
                .Set(station)
                .Set(auditorium)
                .Set(iPack)
                .Set(windowsSysData)
                .Set(rPassport)
                .Set(workingDirectory.Path);

            var report = await _reportBuilder.BuildAsync(reportModel.GetModel(), _protocol0103Source);

            // The QR timestamp uses the model's CreateDate rather than the current time, so the QR
            // matches the date the model records.
            var qrData = await GetQrData("0000", station, examModule, auditorium, reportModel.CreateDate);
            var protocol = _pdfBuilder
                .Load(report)
                .AddQr(qrData, 3f, 25f, 665f)
                .ToByteArray();

            // Reuses the module, station, auditorium and working directory already loaded, so the
            // attachment describes the same state as the main protocol.
            var attachment = await GenerateProtocol0103AttachmentAsync(examModule, station, auditorium, workingDirectory);

            var fProtocol = _pdfBuilder.MergePdf(new[]
            {
                protocol,
                attachment
            });
            
            // Numbering is applied after MergePdf; numbering each part before the merge would
            // restart the count in the attachment.
            return _pdfBuilder.Load(fProtocol).AddPageNumbers().ToByteArray();
        }

        /// <summary>
        /// Builds protocol K for a module whose KIM was started. It reports the saved answer file,
        /// the answer count, the answer checksum, the agreement time and the key load time, and
        /// stamps a QR code.
        /// </summary>
        private async Task<byte[]> GenerateProtocolKAsync(int examModuleId)
        {
            var now = DateTime.Now;
            var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
            var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examModuleId);
            var station = await _settingsService.GetStationAsync();
            var subjects = await _subjectSource.GetSubjectsAsync();
            // First throws InvalidOperationException if the subject list has no entry with the
            // module's subject code.
            var subject = subjects.First(s => s.SubjectCode == examModule.SubjectCode);
            var symmetricKey = await _symmetricKeyService.GetSymmetricKeyAsync(examModuleId);
            var kimInfo = await GetKimInfo(examModuleId);

            var hasKimInfo = kimInfo != null;
            // hasFileInfo is true when there is no KIM or the KIM has no save time; in that case
            // the file name and save time show the placeholder text and the size is 0.
            var hasFileInfo = !hasKimInfo || !kimInfo.SaveDateTime.HasValue;

            const string none = "<b>Не сохранялся</b>";
            var fileName = hasFileInfo ? none : kimInfo.SaveFileName;
            var fileSize = hasFileInfo ? 0 : kimInfo.SaveFileSize;
            // Counts tasks with at least one answer. For example, a KIM with 27 tasks of which 20
            // have answers gives 20, whether or not the answers were saved to a file.
            var answerCount = !hasKimInfo
                ? 0
                : kimInfo.KegeTasks.Count(task => task.KegeAnswers.Any());
            var saveAnswersTime = hasFileInfo ? none : $"{kimInfo.SaveDateTime.Value:dd.MM.yyyy HH:mm}";

            // The checksum is computed whenever a KIM exists, even if its answers were never
            // saved. The tasks arrive already sorted by number, with answers sorted by row and
            // column in GetKimInfo, so the hash input order is fixed.
            var answersHash = hasKimInfo
                ? kimInfo.KegeTasks.ToList().GetAnswersHash(kimInfo.KimNumber)
                : none;

            // The agreement time is shown only when the answers were saved and an agreement date
            // exists; otherwise it is an empty string.
            var agreementDate = !hasFileInfo && kimInfo.AgreementDate != null
                ? $"{kimInfo.AgreementDate.Value:dd.MM.yyyy HH:mm}"
                : string.Empty;

            // построим структуру отчета
            var model = new ProtocolKReportModel
            {
                AuditoriumCode = $"{auditorium.Code.GetValueOrDefault():0000}",
                ExamDate = $"{examModule.ExamDate:ddMMyyyy}",
                IsOvz = examModule.IsOvz,
                IsReserve = examModule.IsReserve,
                ModuleName = examModule.ModuleName,
                ModuleType = $"{examModule.ModuleType}",
                MsuCode = $"{station.MsuCode:000}",
                PositionNumber = $"{station.ComputerNumber:000}",
                RegionCode = $"{station.RegionCode:00}",
                StationCode = $"{station.StationCode:0000}",
                SubjectCode = $"{subject.SubjectCode:00}",
                SubjectName = subject.SubjectName.ToUpper(),
                AgreementDate = agreementDate,
                AnswersAmount = answerCount,
                FileName = fileName,
                FileSize = fileSize,
                SaveAnswersTime = saveAnswersTime,
                CheckSum = answersHash,
                LoadKeyTime = $"{symmetricKey.LoadDate:HH:mm}",
                CreateDate = $"{now:dd.MM.yyyy HH:mm:ss}"
            };


            var report = await _reportBuilder.BuildAsync(model, _protocolKSource);
            // Uses the same now as CreateDate, so the QR and the printed creation time agree.
            var qrData = await GetQrData("0000", station, examModule, auditorium, now);

            return _pdfBuilder
                .Load(report)
                .AddQr(qrData, 3f, 25f, 685f)
                .ToByteArray();
        }

        /// <summary>
        /// Builds protocol K01 for a module whose KIM was never started. It carries the header
        /// fields that protocol K also has plus the mapped end reason, with no answer data. The QR
        /// code is placed at the same coordinates as in protocol K.
        /// </summary>
        private async Task<byte[]> GenerateProtocolK01Async(int examModuleId, EndExamReason reason)
        {
            var now = DateTime.Now;
            var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
            var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examModuleId);
            var station = await _settingsService.GetStationAsync();
            var subjects = await _subjectSource.GetSubjectsAsync();
            var subject = subjects.First(s => s.SubjectCode == examModule.SubjectCode);


            // построим структуру отчета
            var model = new ProtocolK01ReportModel
            {
                AuditoriumCode = $"{auditorium.Code.GetValueOrDefault():0000}",
                ExamDate = $"{examModule.ExamDate:ddMMyyyy}",
                IsOvz = examModule.IsOvz,
                IsReserve = examModule.IsReserve,
                ModuleName = examModule.ModuleName,
                ModuleType = $"{examModule.ModuleType}",
                MsuCode = $"{station.MsuCode:000}",
                PositionNumber = $"{station.ComputerNumber:000}",
                RegionCode = $"{station.RegionCode:00}",
                StationCode = $"{station.StationCode:0000}",
                SubjectCode = $"{subject.SubjectCode:00}",
                SubjectName = subject.SubjectName.ToUpper(),
                CreateDate = $"{now:dd.MM.yyyy HH:mm:ss}",
                EndExamReason = _mapper.Map<Kim.Common.Infrastructure.Enums.EndExamReason>(reason)
            };


            var report = await _reportBuilder.BuildAsync(model, _protocolK01Source);
            var qrData = await GetQrData("0000", station, examModule, auditorium, now);

            return _pdfBuilder
                .Load(report)
                .AddQr(qrData, 3f, 25f, 685f)
                .ToByteArray();
        }

        /// <summary>
        /// Builds the 0103 attachment listing the registered software mapped to report rows, with
        /// module, station, auditorium and working directory path for the header. No QR code or
        /// page numbers are added here; the caller numbers pages after merging.
        /// </summary>
        private async Task<byte[]> GenerateProtocol0103AttachmentAsync(ExamModule examModule,
            ExamManagement.Application.Contracts.Models.Station station, Auditorium auditorium,
            PathResponse workDir)
        {
            var registered = await _kegeSoftware.GetRegisteredSoftware();

            var softwareForReport = _mapper.Map<List<SoftwareForReport>>(registered.Software);

            var reportModel = _reportModelFactory.CreateModel<Protocol0103AttachmentReportModel>()
                .Set(examModule)
                .Set(station)
                .Set(auditorium)
                .Set(softwareForReport)
                .Set(workDir.Path);


            var report = await _reportBuilder.BuildAsync(reportModel.GetModel(), _protocol0103AttachmentSource);

            return _pdfBuilder
                .Load(report)
                .ToByteArray();
        }

        /// <summary>
        /// Gives the relative export folder, for example "PPE_Export_&lt;EXAMTYPE&gt;" and then
        /// "07_0012_&lt;yyyyMMdd&gt;" for region 7 and station 12. The exam type is the enum name
        /// in upper case. Virtual so a derived service can change the layout.
        /// </summary>
        protected virtual string GetReportFolder(ExamInfo examInfo)
        {
            return Path.Combine(
                $"PPE_Export_{_configurationService.ExamType.ToString().ToUpper()}",
                $"{examInfo.RegionCode:00}_{examInfo.StationCode:0000}_{examInfo.ExamDate:yyyyMMdd}");
        }

        /// <summary>
        /// Names the end-of-exam PDF. An auditorium code of 0 drops the auditorium part; code 15
        /// adds "_0015". A reserve module gets a suffix after the computer number. The subject name
        /// needs at least three characters.
        /// </summary>
        private string GetEndProtocolFileName(ExamInfo examInfo)
        {
            var auditoriumName = examInfo.AuditoriumCode == 0 ? string.Empty : $"_{examInfo.AuditoriumCode:0000}";

            var name =
                $"PROTOCOL_KEGE_END_{examInfo.RegionCode:00}_{examInfo.StationCode:0000}_{examInfo.ExamDate:yyyyMMdd}_{examInfo.SubjectCode:00}-{examInfo.SubjectName[..3].ToUpper()}{auditoriumName}_{examInfo.ComputerNumber:000}{(examInfo.IsReserve ? "_Резерв" : "")}.pdf";
            return name;
        }

        private string GetProtocol0103FileName(ExamInfo examInfo)
        {
            // Unlike the end-protocol name, the auditorium part here is left out for reserve
            // modules rather than for a zero code. A non-reserve module with code 0 still gets
            // "_0000".
            var auditoriumName = !examInfo.IsReserve ? $"_{examInfo.AuditoriumCode:0000}" : string.Empty;

            var name =
                $"PROTOCOL_KEGE_{examInfo.RegionCode:00}_{examInfo.StationCode:0000}_{examInfo.ExamDate:yyyyMMdd}_{examInfo.SubjectCode:00}-{examInfo.SubjectName[..3].ToUpper()}{auditoriumName}_{examInfo.ComputerNumber:000}{(examInfo.IsReserve ? "_Резерв" : "")}.pdf";
            return name;
        }

        /// <summary>
        /// Callers treat a null result as no printer configured and throw before building any PDF.
        /// </summary>
        protected async Task<PrinterDto> GetPrinterAsync()
        {
            var equipment = await _equipmentService.GetEquipmentAsync(EquipmentType.Printer);
            return _mapper.Map<PrinterDto>(equipment);
        }

        /// <summary>
        /// Builds a fixed-width digit string. For example, form "0000" with module date month and
        /// day, subject 5, region 7, station 12 and auditorium 15 gives "0000" + "3" + "01" + "01"
        /// + MMdd + "05" + "07" + "0012" + "0015" + "0" + MMddHH, which is 32 characters when every
        /// value fits its width. The subject is looked up only to make sure it exists, since First
        /// throws if it is missing.
        /// </summary>
        private async Task<string> GetQrData(string formCode, ExamManagement.Application.Contracts.Models.Station station,
            ExamModule examModule, Auditorium auditorium, DateTime now)
        {
            var subjects = await _subjectSource.GetSubjectsAsync();
            var subject = subjects.First(s => s.SubjectCode == examModule.SubjectCode);

            const int requestFormat = 3;
            const int documentType = 1;
            const int documentSubType = 1;
            var qrData =
                $"{formCode}{requestFormat}{documentType:00}{documentSubType:00}{examModule.ExamDate:MMdd}{examModule.SubjectCode:00}{station.RegionCode:00}{station.StationCode:0000}{auditorium.Code.GetValueOrDefault():0000}0{now:MMddHH}";
            return qrData;
        }

        /// <summary>
        /// Returns the most recently created KIM for the module that has a start date, or null if
        /// none exists. Tasks and answers are loaded eagerly with no tracking, so the in-memory
        /// re-sorting below is not tracked by the context.
        /// </summary>
        private async Task<KegeKim> GetKimInfo(int examModuleId)
        {
            return await _repository.ExecuteAsync(async ctx =>
            {
                var kim = await ctx.KegeKims
                    .Include(k => k.KegeTasks).ThenInclude(t => t.AnswerStructure)
                    .Include(k => k.KegeTasks).ThenInclude(t => t.KegeAnswers)
                    .AsNoTracking()
                    .Where(k => k.ExamModuleId == examModuleId && k.StartExamDate != null)
                    .OrderByDescending(k => k.CreateDateTime)
                    .FirstOrDefaultAsync();

                if (kim != null)
                {
                    // Sorts tasks by number and each task's answers by row and then column, giving
                    // every consumer the same order whatever order the database returned.
                    kim.KegeTasks = kim.KegeTasks
                        .OrderBy(t => t.Number)
                        .Select(task =>
                        {
                            task.KegeAnswers = task.KegeAnswers
                                .OrderBy(a => a.Row)
                                .ThenBy(a => a.Column)
                                .ToList();
                            return task;
                        })
                        .ToList();
                }

                return kim;
            });
        }

        /// <summary>
        /// Uses the same filter as GetKimInfo, so a true result means GetKimInfo will return a KIM.
        /// This decides between protocol K and K01.
        /// </summary>
        private async Task<bool> IsUsedAsync(int examModuleId)
        {
            return await _repository.ExecuteAsync(async ctx => await ctx.KegeKims
                .Where(k => k.ExamModuleId == examModuleId && k.StartExamDate != null)
                .AnyAsync());
        }
    }
}
