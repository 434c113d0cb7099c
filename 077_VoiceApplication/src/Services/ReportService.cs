/*
 * Produces the voice exam's printable and exportable reports: a technical-readiness protocol PDF,
 * an end-of-exam protocol PDF, a serialized technical-readiness act and a serialized journal. Each
 * public entry point first assembles an ExamInfo by layering station, exam module and auditorium
 * data through AutoMapper. It then gathers equipment, computer, key and passport data from
 * injected services and feeds it to a fluent builder. PDF reports go through the report builder
 * with a matching source, and the PDF builder stamps a QR string on each page. The result is
 * either printed on the selected printer or written under a per-station export folder through the
 * file saver. Serialized documents take their file names from the built act or journal and the
 * configured report prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Print.Application.Contracts.Models;
using Print.Application.Contracts.Services;
using Print.Domain.Shared.Enums;
using Repository.Ef;
using Voice.Ef;
using Voice.Application.Contracts.Models;
using Voice.Application.Contracts.Services;
using Voice.Domain.Shared.Entities;
using Voice.Domain.Shared.Services;
using Voice.Domain.Shared.Services.ReportBuilders;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Application.Contracts.Enums;
using IReportService = Voice.Application.Contracts.Services.IReportService;
using Voice.Domain.Shared.Models;
using Crypto.Application.Contracts.Models;
using SymmetricKeys.Application.Contracts.Models;
using SymmetricKeys.Application.Contracts.Services;
using Shared.Application.Contracts.Services;
using Kim.Common.Infrastructure.Entities;
using Kim.ProtocolEntities.Acts;
using Kim.ProtocolEntities.Protocols;
using Kim.Serializer.Serializer;
using Scheduler.Core.Async;
using Voice.Domain.Shared.Models.Export;
using ComputerInfo = Kim.Common.Infrastructure.Entities.ComputerInfo;
using EndExamReason = Shared.Application.Contracts.Enums.EndExamReason;
using KeyUploadInfo = Voice.Domain.Shared.Models.Export.KeyUploadInfo;
using Kim.Common.Infrastructure.Enums;
using Shared.Application.Contracts.Enums;
using Reports.Domain.Contracts.Models;
using Reports.Domain.Contracts.Services;
using Voice.Domain.Shared.Reports;
using Kim.ProtocolEntities;
using Kim.ProtocolEntities.Extensions;
using Shared.Domain.Contracts.Pdf;

namespace Voice.Application.Services;

/// <summary>
/// Fields are set only in the constructor, and all report data is fetched anew on each call, so a
/// report reflects the settings and equipment selected at the moment it is generated.
/// </summary>
class ReportService : IReportService
{
    /// <summary>
    /// Dependencies fall into three groups: data sources (exam modules, auditorium, station
    /// settings, equipment, keys, certificates, passport), per-report model builders paired with
    /// report sources, and output services for PDF, serialization, printing and saving.
    /// </summary>
    private readonly IAuditoriumService _auditoriumService;
    private readonly ICertificatePackageService _certificatePackageService;
    private readonly IComputerInfoService _computerInfoService;
    private readonly IConfigurationService _configurationService;
    private readonly IEquipmentService _equipmentService;
    private readonly IExamModulesService _examModulesService;
    private readonly IFileSaver _fileSaver;
    private readonly IFinishExamService _finishExamService;
    private readonly IInternetPackageService _internetPackageService;
    private readonly IJournalBuilder _journalBuilder;
    private readonly ILogger<ReportService> _logger;
    private readonly IMapper _mapper;
    private readonly IPassportService _passportService;
    private readonly IVoiceTechKimService _voiceTechKimService;
    private readonly IVoicePdfBuilder _pdfBuilder;
    private readonly IPrintingService _printerService;
    private readonly IProtocol0103ReportModelBuilder _protocol0103ReportModelBuilder;
    private readonly IProtocolEndExamUnusedSource _protocolEndExamUnusedSource;
    private readonly IProtocol0103Source _protocol0103Source;
    private readonly IProtocolEndExamUnusedReportModelBuilder _protocolEndExamUnusedReportModelBuilder;
    private readonly IProtocolEndExamSource _protocolEndExamSource;
    private readonly IProtocolEndExamReportModelBuilder _protocolEndExamReportModelBuilder;
    private readonly IReportBuilder _reportBuilder;
    /// <summary>
    /// Database access goes through ExecuteAsync with a context callback; both kim queries in this
    /// class use it and exclude the tech_kim entry.
    /// </summary>
    private readonly IRepository<VoiceDbContext> _repository;
    private readonly IBSerializer _serializer;
    private readonly ISettingsService _settingsService;
    private readonly ISoftwareVersionService _softwareVersionService;
    private readonly ISubjectSource _subjectSource;
    private readonly ISymmetricKeyService _symmetricKeyService;
    private readonly ITechReadyActBuilder _techReadyActBuilder;
    private readonly ITokenCertificateService _tokenCertificateService;

    /// <summary>
    /// Stores each injected dependency and does no other work or validation, so a null dependency
    /// only fails when a method uses it.
    /// </summary>
    public ReportService(IConfigurationService configurationService,
        ISoftwareVersionService softwareVersionService,
        ITokenCertificateService tokenCertificateService,
        ICertificatePackageService certificatePackageService,
        ISymmetricKeyService symmetricKeyService,
        IComputerInfoService computerInfoService,
        ISettingsService settingsService,
        IExamModulesService examModulesService,
        IFinishExamService finishExamService,
        IAuditoriumService auditoriumService,
        IEquipmentService equipmentService,
        IRepository<VoiceDbContext> repository,
        IInternetPackageService internetPackageService,
        ISubjectSource subjectSource,
        IPassportService passportService,
        IVoiceTechKimService voiceTechKimService,
        ITechReadyActBuilder techReadyActBuilder,
        IProtocol0103Source protocol0103Source,
        IProtocol0103ReportModelBuilder protocol0103ReportModelBuilder,
        IProtocolEndExamUnusedSource protocolEndExamUnusedSource,
        IProtocolEndExamUnusedReportModelBuilder protocolEndExamUnusedReportModelBuilder,
        IProtocolEndExamSource protocolEndExamSource,
        IProtocolEndExamReportModelBuilder protocolEndExamReportModelBuilder,
        IJournalBuilder journalBuilder,
        IVoicePdfBuilder pdfBuilder,
        IBSerializer serializer,
        IPrintingService printerService,
        IReportBuilder reportBuilder,
        IFileSaver fileSaver,
        IMapper mapper,
        ILogger<ReportService> logger)
    {
        _configurationService = configurationService;
        _softwareVersionService = softwareVersionService;
        _tokenCertificateService = tokenCertificateService;
        _certificatePackageService = certificatePackageService;
        _symmetricKeyService = symmetricKeyService;
        _computerInfoService = computerInfoService;
        _settingsService = settingsService;
        _examModulesService = examModulesService;
        _finishExamService = finishExamService;
        _auditoriumService = auditoriumService;
        _equipmentService = equipmentService;
        _internetPackageService = internetPackageService;
        _subjectSource = subjectSource;
        _passportService = passportService;
        _voiceTechKimService = voiceTechKimService;
        _techReadyActBuilder = techReadyActBuilder;
        _protocol0103Source = protocol0103Source;
        _protocol0103ReportModelBuilder = protocol0103ReportModelBuilder;
        _protocolEndExamUnusedSource = protocolEndExamUnusedSource;
        _protocolEndExamUnusedReportModelBuilder = protocolEndExamUnusedReportModelBuilder;
        _protocolEndExamSource = protocolEndExamSource;
        _protocolEndExamReportModelBuilder = protocolEndExamReportModelBuilder;
        _journalBuilder = journalBuilder;
        _pdfBuilder = pdfBuilder;
        _serializer = serializer;
        _printerService = printerService;
        _reportBuilder = reportBuilder;
        _repository = repository;
        _fileSaver = fileSaver;
        _mapper = mapper;
        _logger = logger;
    }

    /// <summary>
    /// Builds the technical-readiness protocol and sends it straight to the printer; the printer
    /// check runs before any exam data is loaded, so a missing printer fails fast with
    /// InvalidOperationException.
    /// </summary>
    public async Task PrintProtocol0103Async(int examModuleId)
    {
        var printer = await GetPrinterAsync();
        if (printer is null)
        {
            throw new InvalidOperationException("Принтер не настроен");
        }

        // Fixed print settings: one monochrome, high-quality, one-sided portrait copy;
        // PrintEndExamProtocolAsync repeats the same settings.
        var options = new PrintingOptionsDto
        {
            Color = ColorType.Monochrome,
            Quality = QualityType.High,
            Sides = SidesType.OneSided,
            NumberOfCopies = 1,
            Orientation = OrientationType.Portrait
        };

        var examInfo = await GetExamInfo(examModuleId);

        var bytes = await GenerateProtocol0103Async(examInfo);
        _printerService.Print(printer, options, "Протокол технической готовности", bytes);
    }
    
    /// <summary>
    /// Writes the same PDF that PrintProtocol0103Async prints to
    /// path/PPE_Export_{prefix}/{region}_{station}_{date}/, creating the folder when it does not
    /// exist.
    /// </summary>
    public async Task SaveProtocol0103Async(int examModuleId, string path)
    {
        var examInfo = await GetExamInfo(examModuleId);

        var bytes = await GenerateProtocol0103Async(examInfo);

        var reportFolder = Path.Combine(path, GetReportFolder(examInfo));

        if (!Directory.Exists(reportFolder))
        {
            Directory.CreateDirectory(reportFolder);
        }

        // The file name depends on reserve status: a reserve auditorium gets no auditorium code
        // segment and a reserve suffix instead.
        var fileName = GetProtocol0103FileName(examInfo);
        var fullPath = Path.Combine(reportFolder, fileName);
        _fileSaver.Save(fullPath, bytes);
    }

    /// <summary>
    /// Collects everything the technical-readiness act needs, builds it with the act builder and
    /// hands it to the private overload, which serializes it and takes its folder and file name
    /// from the act.
    /// </summary>
    public async Task SaveTechReadyActAsync(int examModuleId, string path)
    {
        var appVersion = _softwareVersionService.Get().Version;
        var tokenCert = await _tokenCertificateService.GetTokenCertificateAsync(examModuleId);

        var iPack = await _internetPackageService.GetByExamModuleAsync(examModuleId);
        var computerUniqueHash = await _computerInfoService.GetComputerUniqueHashAsync();
        var computerUniqueValue = await _computerInfoService.GetComputerUniqueHashValueAsync();
        var computerInfo = await _computerInfoService.GetComputerInfoAsync();
        var certPackage = await _certificatePackageService.GetAsync();
        var audioInput = await _equipmentService.GetEquipmentAsync(EquipmentType.AudioInput);
        var audioOutput = await _equipmentService.GetEquipmentAsync(EquipmentType.AudioOutput);

        var examInfo = await GetExamInfo(examModuleId);

        var passport = await _passportService.GetPassportAsync(examInfo.ExamModuleId);

        // add data to act
        var act = _techReadyActBuilder
            .AddAppVersion(appVersion)
            .AddExamInfo(examInfo)
            .AddComputerInfo(computerInfo)
            .AddComputerUniqueHash(computerUniqueHash)
            .AddComputerUniqueValue(computerUniqueValue)
            .AddCertificateInfo(_mapper.Map<CertificateInfo>(tokenCert))
            .AddInternetPackageInfo(_mapper.Map<InternetPackageInfo>(iPack))
            .AddCertPackageInfo(_mapper.Map<CertPackageInfo>(certPackage))
            .AddPassport(_mapper.Map<Voice.Domain.Shared.Models.Passport>(passport))
            .AddAudioDevice($"{audioInput?.Name ?? "Не выбрано"}; {audioOutput?.Name ?? "Не выбрано"}")
            .Build();

        // The string passed on is the base export path, not the final folder; the overload appends
        // the act's own folder name.
        await SaveTechReadyActAsync(act, path);
    }

    /// <summary>
    /// Chooses between two protocol layouts by reason: Standard produces the paged protocol listing
    /// recorded works, and any other reason produces a single-page protocol that carries the reason
    /// instead.
    /// </summary>
    public async Task PrintEndExamProtocolAsync(int examModuleId, EndExamReason endExamReason)
    {
        var printer = await GetPrinterAsync();
        if (printer is null)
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

        var examInfo = await GetExamInfo(examModuleId);

        byte[] bytes;
        if (endExamReason is EndExamReason.Standard)
        {
            bytes = await GenerateEndExamProtocol(examInfo);
        }
        else
        {
            bytes = await GenerateUnusedEndExamProtocol(endExamReason, examInfo);
        }

        _printerService.Print(printer, options, "Протокол", bytes);
    }
    
    /// <summary>
    /// Same layout choice as the print path, saved as PROTOCOL_VOICE_END_... under the per-station
    /// report folder.
    /// </summary>
    public async Task SaveEndExamProtocolAsync(int examModuleId, EndExamReason endExamReason, string path)
    {
        var examInfo = await GetExamInfo(examModuleId);

        byte[] bytes;
        if (endExamReason is EndExamReason.Standard)
        {
            bytes = await GenerateEndExamProtocol(examInfo);
        }
        else
        {
            bytes = await GenerateUnusedEndExamProtocol(endExamReason, examInfo);
        }

        var reportFolder = Path.Combine(path, GetReportFolder(examInfo));

        var fileName = GetEndExamProtocolFileName(examInfo);
        var fullPath = Path.Combine(reportFolder, fileName);
        _fileSaver.Save(fullPath, bytes);
    }
    
    /// <summary>
    /// Builds the multi-page end-of-exam protocol. It loads every non-technical kim of the module
    /// that has at least one voice record, numbers them as works and splits them into pages. Each
    /// page is rendered with its own QR code, and the pages are then merged into one PDF.
    /// </summary>
    private async Task<byte[]> GenerateEndExamProtocol(ExamInfo examInfo)
    {
        // Captured once so every page's QR carries the same month-day-hour stamp, even if
        // rendering crosses an hour boundary.
        var localNow = DateTime.Now;
        var symmetricKey = await _symmetricKeyService.GetSymmetricKeyAsync(examInfo.ExamModuleId);

        // Records and their files are eagerly loaded so the mapping to report works has them; kims
        // without any record are filtered out and never appear in the protocol.
        var voiceKims = await _repository.ExecuteAsync(ctx =>
            ctx.VoiceKims
                .Include(k => k.VoiceRecords)
                .ThenInclude(r => r.Files)
                .Where(k =>
                    k.ExamModuleId == examInfo.ExamModuleId
                    && k.KimNumber != "tech_kim"
                    && k.VoiceRecords.Any())
                .ToListAsync());

        // The answer save time printed on every page comes from the first kim returned; First
        // throws InvalidOperationException when no kim has records, so this protocol cannot be
        // generated for a module with no recorded answers.
        var saveAnswersTime = voiceKims.First().SaveDateTime;

        // Add simple work numbers
        var works = _mapper.Map<List<Voice.Domain.Shared.Models.Report.Work>>(voiceKims);
        // Order is 1-based, follows the order in which the query returned the kims and continues
        // across pages, so in a three-per-page layout the third page starts at 7.
        for (var i = 0; i < works.Count; i++)
        {
            works[i].Order = i + 1;
        }

        // Subject code 34 gives a working set of 4 and four works per page; every other subject
        // gives 5 and three works per page.
        var workingSet = examInfo.SubjectCode == 34 ? 4 : 5; // так в xsd
        var worksToPage = workingSet == 4 ? 4 : 3; // так по требованиям УКЦ

        // Ceiling division with a minimum of one page. With 3 per page, 7 works give (7 + 2) / 3 =
        // 3 pages holding 3, 3 and 1 works, 3 works give 1 page and 4 works give 2.
        var pageCount = works.Count > worksToPage ? (works.Count + worksToPage - 1) / worksToPage : 1;
        var pages = new List<byte[]>();
        for (int i = 0; i < pageCount; i++)
        {
            // Skip and Take pick this page's slice; on the last page Take returns whatever
            // remains.
            var pageWorks = works.Skip(i * worksToPage).Take(worksToPage).ToList();

            // The same builder instance is used for every page, and each chain sets exam info, key
            // load date, save time, working set, this page's works and "page i+1 of pageCount"
            // before Build.
            var model = _protocolEndExamReportModelBuilder.AddExamInfo(examInfo)
                .AddKeyInfo(symmetricKey.LoadDate)
                .AddSaveAnswerTime(saveAnswersTime)
                .AddWorkingSet(workingSet)
                .AddWorks(pageWorks)
                .AddPageInfo(i + 1, pageCount)
                .Build();

            var report = await _reportBuilder.BuildAsync(model, _protocolEndExamSource);

            // Each page gets its own QR string carrying its page number and the total; page 2 of
            // 3, for example, writes 02 and 03 into the page fields.
            var partQr = await GetQrData("0000", examInfo, localNow, i + 1, pageCount);

            var pdfPage = _pdfBuilder.Load(report)
                .AddQr(partQr, 3, 25, 680)
                .ToByteArray();

            pages.Add(pdfPage);
        }

        // Pages are merged in the order they were added, giving one PDF even when there is a
        // single page.
        return _pdfBuilder.MergePdf(pages);
    }

    /// <summary>
    /// Single-page protocol for an exam that did not end in the standard way: the model carries
    /// only exam info and the reason, no kim data is read, and the QR uses the default page 1 of 1.
    /// </summary>
    private async Task<byte[]> GenerateUnusedEndExamProtocol(EndExamReason endExamReason, ExamInfo examInfo)
    {
        var localNow = DateTime.Now;
        var model = _protocolEndExamUnusedReportModelBuilder
            .AddExamInfo(examInfo)
            .AddEndExamReason(endExamReason)
            .Build();

        var report = await _reportBuilder.BuildAsync(model, _protocolEndExamUnusedSource);

        var partQr = await GetQrData("0000", examInfo, localNow);

        return _pdfBuilder.Load(report)
            .AddQr(partQr, 3, 25, 680)
            .ToByteArray();
    }

    /// <summary>
    /// Builds the exam journal, serializes it with the same serializer as the act, and saves it
    /// under the report folder with a name the journal derives from the report prefix.
    /// </summary>
    public async Task SaveJournalAsync(int examModuleId, string path)
    {
        var appVersion = _softwareVersionService.Get().Version;
        var protocol = await _finishExamService.GetExamProtocolAsync(examModuleId);

        var keyResult = await _symmetricKeyService.GetSymmetricKeyInfoAsync(examModuleId);
        // The upload date stays null when no key info or no key is returned, rather than failing.
        var keyUploadInfo = new KeyUploadInfo { UploadDate = keyResult?.Key?.LoadDate };

        var computerUniqueHash = await _computerInfoService.GetComputerUniqueHashAsync();
        var computerUniqueValue = await _computerInfoService.GetComputerUniqueHashValueAsync();
        var computerInfo = await _computerInfoService.GetComputerInfoAsync();
        var audioInput = await _equipmentService.GetEquipmentAsync(EquipmentType.AudioInput);
        var audioOutput = await _equipmentService.GetEquipmentAsync(EquipmentType.AudioOutput);

        var examInfo = await GetExamInfo(examModuleId);

        // Participants include every non-technical kim of the module, including those without
        // records, unlike the end-of-exam protocol, which skips them.
        var participants = await GetWorksAsync(examModuleId);

        // A missing finish-exam protocol or reason is treated as a Standard ending, then mapped
        // from the shared enum to the Kim enum the journal uses.
        var endExamReason = _mapper.Map<Kim.Common.Infrastructure.Enums.EndExamReason>(protocol?.EndExamReason
                                                                                       ?? Shared.Application.Contracts.Enums.EndExamReason.Standard);
        
        var journal = _journalBuilder
            .AddAppVersion(appVersion)
            .AddExamInfo(examInfo)
            .AddEndExamReason(endExamReason)
            .AddComputerInfo(computerInfo)
            .AddComputerUniqueHash(computerUniqueHash)
            .AddComputerUniqueValue(computerUniqueValue)
            .AddKeyUploadInfo(keyUploadInfo)
            .AddAudioDevice($"{audioInput?.Name ?? "Не выбрано"}; {audioOutput?.Name ?? "Не выбрано"}")
            .AddParticipants(participants)
            .Build();

        var bytes = await _serializer.SerializeAsync(journal);
        var reportFolder = GetReportFolder(examInfo);
        
        var fullFolderPath = Path.Combine(path, reportFolder);

        var fileName = journal.GetReportName(_configurationService.ReportPrefix);
        var fullPath = Path.Combine(fullFolderPath, fileName);
        _fileSaver.Save(fullPath, bytes);
    }

    /// <summary>
    ///     Генерация титульного листа с результатами сдачи устного экзамена в эл. виде для ЦОК
    /// </summary>
    public byte[] GenerateVoiceCoverDocument(Dictionary<string, VoicePackage> collection) =>
        _pdfBuilder.GenerateCoverDoc(collection);

    /// <summary>
    /// Renders the technical-readiness protocol as a one-page PDF for an already built ExamInfo;
    /// PrintProtocol0103Async and SaveProtocol0103Async both get their bytes here.
    /// </summary>
    public async Task<byte[]> GenerateProtocol0103Async(ExamInfo examInfo)
    {
        var localNow = DateTime.Now;

        var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examInfo.ExamModuleId);

        // An auditorium without a code is accepted only when it is a reserve auditorium; otherwise
        // InvalidOperationException is thrown before any other data is collected.
        if (!auditorium.Code.HasValue && !auditorium.IsReserve)
        {
            throw new InvalidOperationException("Не задан код аудитории.");
        }

        var sysData = await _computerInfoService.GetSysDataAsync();

        var iPack = await _internetPackageService.GetByExamModuleAsync(examInfo.ExamModuleId);

        var audioInputDevice = await _equipmentService.GetEquipmentAsync(EquipmentType.AudioInput);
        var audioOutputDevice = await _equipmentService.GetEquipmentAsync(EquipmentType.AudioOutput);
        
        var passport = await _passportService.GetPassportAsync(examInfo.ExamModuleId);
        var voiceTechKim = await _voiceTechKimService.GetAsync(examInfo.ExamModuleId);

        // Passport data is mapped first and the technical kim is then mapped onto the same object,
        // so any member set by both maps ends up with the technical kim's value.
        var passportForPrint = _mapper.Map<Voice.Domain.Shared.Models.Passport>(passport);
        passportForPrint = _mapper.Map(voiceTechKim, passportForPrint);

        // models
        var model = _protocol0103ReportModelBuilder.AddExamInfo(examInfo)
            .AddAudioInputDevice(audioInputDevice)
            .AddAudioOutputDevice(audioOutputDevice)
            .AddInternetPackage(_mapper.Map<InternetPackageInfo>(iPack))
            .AddComputerInfo(_mapper.Map<Voice.Domain.Shared.Models.ComputerInfo>(sysData))
            .AddPassport(passportForPrint)
            .Build();

        var report = await _reportBuilder.BuildAsync(model, _protocol0103Source);

        var qr = await GetQrData("0000", examInfo, localNow);

        var pdfPage = _pdfBuilder.Load(report)
            .AddQr(qr, 3, 25, 665)
            .ToByteArray();
        return pdfPage;
    }

    /// <summary>
    /// Builds the QR payload as a digit string. It holds the form code, the blank set flag, current
    /// and total page (two digits each), exam month and day, subject (2), region (2), station (4),
    /// auditorium (4), a literal 0, and the generation month, day and hour.
    /// </summary>
    private async Task<string> GetQrData(string formCode, ExamInfo examInfo, DateTime now,
        int currentPage = 1, int totalPage = 1)
    {
        // First throws InvalidOperationException when the subject source has no entry for the
        // exam's subject code.
        var subject = (await _subjectSource.GetSubjectsAsync())
            .First(s => s.SubjectCode == examInfo.SubjectCode);

        // Blank set types One and Three give flag 1; any other type gives 0.
        var blankSetNumber = subject.BlankSetType == Scheduler.Core.Enums.BlankSetType.One
                             || subject.BlankSetType == Scheduler.Core.Enums.BlankSetType.Three
            ? "1"
            : "0";

        // Example: form 0000, flag 1, page 1 of 2, subject 5, region 77, station 12 and auditorium
        // 3 yield 0000 1 01 02 MMdd 05 77 0012 0003 0 MMddHH without the spaces; a null auditorium
        // code formats as an empty string, making the payload four characters shorter.
        var qr =
            $"{formCode}{blankSetNumber}{currentPage:00}{totalPage:00}{examInfo.ExamDate:MMdd}{examInfo.SubjectCode:00}{examInfo.RegionCode:00}{examInfo.StationCode:0000}{examInfo.AuditoriumCode:0000}0{now:MMddHH}";
        return qr;
    }

    /// <summary>
    /// Layers maps onto one object: station first, then exam module, then auditorium, with each
    /// later map writing its members over the earlier result, and ExamType is always set from
    /// configuration last. Throws InvalidOperationException when the exam module does not exist.
    /// </summary>
    private async Task<ExamInfo> GetExamInfo(int examModuleId)
    {
        var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
        var station = await _settingsService.GetStationAsync();
        var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examModuleId);

        if (examModule is null)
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
    /// Folder and file names come from the act itself plus the report prefix; the folder is created
    /// under the given base path if absent.
    /// </summary>
    private async Task SaveTechReadyActAsync(ActReport act, string reportFolder)
    {
        var fullFolderName = Path.Combine(reportFolder, act.GetReportFolder(_configurationService.ReportPrefix));
        if (!Directory.Exists(fullFolderName))
        {
            Directory.CreateDirectory(fullFolderName);
        }

        var fileName = Path.Combine(fullFolderName, act.GetReportName(_configurationService.ReportPrefix));
        var data = await _serializer.SerializeAsync(act);
        _fileSaver.Save(fileName, data);
    }

    /// <summary>
    /// Only records are included, not their files, and the mapping to participant works runs inside
    /// the repository callback while the context is still open.
    /// </summary>
    private async Task<List<ParticipantWork>> GetWorksAsync(int examModuleId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var voiceKims = await ctx.VoiceKims
                .Include(k => k.VoiceRecords)
                .Where(k =>
                    k.ExamModuleId == examModuleId
                    && k.KimNumber != "tech_kim")
                .ToListAsync();

            return _mapper.Map<List<ParticipantWork>>(voiceKims);
        });
    }

    #region File Path Formats

    /// <summary>
    /// Example for a non-reserve computer with prefix P, region 5, station 12, subject 3 named
    /// History, auditorium 7 and computer 2:
    /// PROTOCOL_VOICE_P_05_0012_&lt;yyyyMMdd&gt;_03-HIS_0007_002.pdf. Substring(0, 3) needs a
    /// subject name of at least three characters, otherwise it throws ArgumentOutOfRangeException.
    /// </summary>
    private string GetProtocol0103FileName(ExamInfo examInfo)
    {
        var wsPart = examInfo.IsReserve ? string.Empty : $"_{examInfo.AuditoriumCode:0000}";
        return
            $"PROTOCOL_VOICE_{_configurationService.ReportPrefix}_{examInfo.RegionCode:00}_{examInfo.StationCode:0000}_{examInfo.ExamDate:yyyyMMdd}_{examInfo.SubjectCode:00}-{examInfo.SubjectName.Substring(0, 3).ToUpper()}{wsPart}_{examInfo.ComputerNumber:000}{(examInfo.IsReserve ? "_Резерв" : "")}.pdf";
    }

    /// <summary>
    /// Unlike the 0103 name, the auditorium segment here is dropped when the auditorium code is
    /// null rather than when the auditorium is reserve, so a reserve auditorium with a code gets
    /// both the segment and the reserve suffix.
    /// </summary>
    protected string GetEndExamProtocolFileName(ExamInfo examInfo)
    {
        var wsPart = examInfo.AuditoriumCode == null ? string.Empty : $"_{examInfo.AuditoriumCode:0000}";
        return
            $"PROTOCOL_VOICE_END_{_configurationService.ReportPrefix}_{examInfo.RegionCode:00}_{examInfo.StationCode:0000}_{examInfo.ExamDate:yyyyMMdd}_{examInfo.SubjectCode:00}-{examInfo.SubjectName.Substring(0, 3).ToUpper()}{wsPart}_{examInfo.ComputerNumber:000}{(examInfo.IsReserve ? "_Резерв" : "")}.pdf";
    }

    /// <summary>
    /// Returns the relative path PPE_Export_{prefix}/{region:00}_{station:0000}_{yyyyMMdd}, which
    /// callers combine with their base path; being virtual, a derived class can place exports
    /// elsewhere.
    /// </summary>
    protected virtual string GetReportFolder(ExamInfo examInfo)
    {
        return Path.Combine($"PPE_Export_{_configurationService.ReportPrefix}",
            $"{examInfo.RegionCode:00}_{examInfo.StationCode:0000}_{examInfo.ExamDate:yyyyMMdd}");
    }

    #endregion

    /// <summary>
    /// Maps the selected printer equipment to a PrinterDto; both print methods treat a null result
    /// as no printer configured and throw.
    /// </summary>
    protected async Task<PrinterDto?> GetPrinterAsync()
    {
        var equipment = await _equipmentService.GetEquipmentAsync(EquipmentType.Printer);
        return _mapper.Map<PrinterDto>(equipment);
    }
}
