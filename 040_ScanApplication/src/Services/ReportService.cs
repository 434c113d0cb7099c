/*
 * Builds the reports of a scanning station for one exam module, then writes them to disk through
 * the file saver or sends them to the configured printer. Most entry points first assemble an
 * ExamInfo from the exam module, the station settings and the configured exam type. They then
 * render a PDF from a report model and a template source, stamp a QR string on each page, and save
 * or print the bytes. The technical readiness act and the scanner journal are built as protocol
 * objects and written with the binary serializer instead. The notification report is plain text
 * laid out as a PDF.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Domain.Shared.Enums;
using Kim.ProtocolEntities.Acts;
using Kim.ProtocolEntities.Extensions;
using Kim.Serializer.Serializer;
using Microsoft.Extensions.Logging;
using Print.Application.Contracts.Models;
using Print.Application.Contracts.Services;
using Print.Domain.Shared.Enums;
using Reports.Domain.Contracts.Services;
using Scan.Application.Contracts.Enums;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Scan.Domain.Shared.Contracts;
using Scan.Domain.Shared.Contracts.Reports;
using Scan.Domain.Shared.Contracts.ReportBuilders;
using Scan.Domain.Shared.Models.Reports;
using Scheduler.Core.Async;
using Scheduler.Core.Entities;
using Scheduler.Core.Enums;
using Shared.Application.Contracts.Services;
using Shared.Domain.Contracts;
using Shared.Domain.Contracts.Pdf;
using SymmetricKeys.Application.Contracts.Services;
using System.IO;
using System.Text;
using EndExamReason = Shared.Application.Contracts.Enums.EndExamReason;
using IReportService = Scan.Application.Contracts.Services.IReportService;
using IScanService = Scan.Application.Contracts.Services.IScanService;
using ExamInfo = Scan.Domain.Shared.Models.Reports.ExamInfo;
using EquipmentType = ExamManagement.Application.Contracts.Enums.EquipmentType;
using IPrintingService = Print.Application.Contracts.Services.IPrintingService;
using ModuleType = ExamManagement.Domain.Shared.Enums.ModuleType;
using AuditoriumCodes = Scan.Domain.Shared.Enums.AuditoriumCodes;

namespace Scan.Application.Services;

/// <summary>
/// Internal implementation of the scan IReportService; it holds no mutable state of its own beyond
/// the injected services, so each call rebuilds its data from those services.
/// </summary>
internal class ReportService : IReportService
{
    /// <summary>
    /// Every dependency is assigned once in the constructor and is readonly, so one instance can
    /// serve repeated report requests.
    /// </summary>
    private readonly IAuditoriumService _auditoriumService;
    private readonly IComputerInfoService _computerInfoService;
    private readonly IConfigurationService _configService;
    private readonly IEquipmentService _equipmentService;
    private readonly IExamModulesService _examModulesService;
    private readonly IFileSaver _fileSaver;
    private readonly IFinishExamService _finishExamService;
    private readonly ILogger<ReportService> _logger;
    private readonly IMapper _mapper;
    private readonly INotificationService _notificationService;
    private readonly IPdfBuilder _pdfBuilder;
    private readonly IPrintingService _printingService;
    /// <summary>
    /// Each protocol comes in a pair: a model builder fills the report model, and a source supplies
    /// the template that _reportBuilder renders it with.
    /// </summary>
    private readonly IProtocol0102ReportModelBuilder _protocol0102ReportModelBuilder;
    private readonly IProtocol0102Source _protocol0102Source;
    private readonly IProtocol1501ReportModelBuilder _protocol1501ReportModelBuilder;
    private readonly IProtocol1501Source _protocol1501Source;
    private readonly IProtocol15ReportModelBuilder _protocol15ReportModelBuilder;
    private readonly IProtocol15Source _protocol15Source;
    /// <summary>
    /// Template used for protocol 15 only when the exam module is of the Staff type; other modules
    /// use _protocol15Source.
    /// </summary>
    private readonly IProtocol15StaffSource _protocol15StaffSource;
    private readonly IReportBuilder _reportBuilder;
    private readonly IScanAuditoriumService _scanAuditoriumService;
    private readonly IScanService _scanService;
    private readonly IScanStatsService _scanStatsService;
    private readonly IBSerializer _serializer;
    private readonly ISettingsService _settingsService;
    private readonly ISoftwareVersionService _softwareVersionService;
    private readonly ISubjectSource _subjectSource;
    private readonly ISymmetricKeyService _symmetricKeyService;
    private readonly ITechReadyActBuilder _techReadyActBuilder;
    private readonly ITestScanService _testScanService;

    public ReportService(
        IConfigurationService configService,
        IComputerInfoService computerInfoService,
        ISoftwareVersionService softwareVersionService,
        IEquipmentService equipmentService,
        ITechReadyActBuilder techReadyActBuilder,
        IScanService scanService,
        IScanAuditoriumService scanAuditoriumService,
        IScanStatsService scanStatsService,
        IAuditoriumService auditoriumService,
        ITestScanService testScanService,
        INotificationService notificationService,
        IFinishExamService finishExamService,
        IProtocol0102Source protocol0102Source,
        ISymmetricKeyService symmetricKeyService,
        IProtocol0102ReportModelBuilder protocol0102ReportModelBuilder,
        IProtocol15ReportModelBuilder protocol15ReportModelBuilder,
        IProtocol15Source protocol15Source,
        IProtocol15StaffSource protocol15StaffSource,
        IProtocol1501ReportModelBuilder protocol1501ReportModelBuilder,
        IProtocol1501Source protocol1501Source,
        IPrintingService printingService,
        ISettingsService settingsService,
        IExamModulesService examModulesService,
        ISubjectSource subjectSource,
        IPdfBuilder pdfBuilder,
        IReportBuilder reportBuilder,
        IBSerializer serializer,
        IFileSaver fileSaver,
        ILogger<ReportService> logger,
        IMapper mapper)
    {
        _configService = configService;
        _computerInfoService = computerInfoService;
        _softwareVersionService = softwareVersionService;
        _equipmentService = equipmentService;
        _techReadyActBuilder = techReadyActBuilder;
        _scanService = scanService;
        _scanAuditoriumService = scanAuditoriumService;
        _scanStatsService = scanStatsService;
        _auditoriumService = auditoriumService;
        _testScanService = testScanService;
        _notificationService = notificationService;
        _finishExamService = finishExamService;
        _protocol0102Source = protocol0102Source;
        _symmetricKeyService = symmetricKeyService;
        _protocol0102ReportModelBuilder = protocol0102ReportModelBuilder;
        _protocol15ReportModelBuilder = protocol15ReportModelBuilder;
        _protocol15Source = protocol15Source;
        _protocol15StaffSource = protocol15StaffSource;
        _protocol1501ReportModelBuilder = protocol1501ReportModelBuilder;
        _protocol1501Source = protocol1501Source;
        _printingService = printingService;
        _settingsService = settingsService;
        _examModulesService = examModulesService;
        _subjectSource = subjectSource;
        _pdfBuilder = pdfBuilder;
        _reportBuilder = reportBuilder;
        _serializer = serializer;
        _fileSaver = fileSaver;
        _logger = logger;
        _mapper = mapper;
    }

    /// <summary>
    /// Saves protocol 0102 as a PDF under path, inside the per-exam report folder, creating that
    /// folder first if it is missing; it throws through GenerateProtocol0102 when test scanning is
    /// not completed.
    /// </summary>
    public async Task SaveProtocol0102Async(int examModuleId, string path)
    {
        var examInfo = await GetExamInfoAsync(examModuleId);
        var bytes = await GenerateProtocol0102(examInfo);
        var reportFolder = Path.Combine(path, GetReportFolder(examInfo));
        if (!Directory.Exists(reportFolder)) Directory.CreateDirectory(reportFolder);
        var fileName = Path.Combine(reportFolder, GetProtocol0102FileName(examInfo));
        _fileSaver.Save(fileName, bytes);
    }

    /// <summary>
    /// Writes the technical readiness act, which needs a completed test scan and the sessions of
    /// that test scan's auditorium exam.
    /// </summary>
    public async Task SaveTechReadyActAsync(int examModuleId, string path)
    {
        var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
        var station = await _settingsService.GetStationAsync();
        // The exam module is mapped first and the station is mapped onto the same object, so
        // station values win on any member both maps set.
        var examInfo = _mapper.Map<ExamInfo>(examModule);
        examInfo = _mapper.Map<Station, ExamInfo>(station, examInfo);
        examInfo.ExamType = _configService.ExamType;

        var testScanningInfo = await _testScanService.GetTestScanningInfoAsync(examModuleId);

        // A null testScanningInfo also fails this check, because null != true, so the act is
        // refused both when no test scan exists and when it is unfinished.
        if (testScanningInfo?.Completed != true)
        {
            throw new InvalidOperationException("Не выполено тестовое сканирование.");
        }

        // The second argument is passed as true for the test scan auditorium exam, whose id comes
        // from testScanningInfo.
        var sessions = await _scanService.GetSessionsAsync(testScanningInfo.ScanAuditoriumExamId, true);

        if (examModule == null || sessions == null)
        {
            throw new Exception("Не удалось сформировать акт технической готовности.");
        }

        var computerUniqueHash = await _computerInfoService.GetComputerUniqueHashAsync();
        var computerUniqueValue = await _computerInfoService.GetComputerUniqueHashValueAsync();
        var computerInfo = await _computerInfoService.GetComputerInfoAsync();

        var scanSessions = _mapper.Map<List<Kim.ProtocolEntities.Items.ScanSessionInfo>>(sessions);
        var appVersion = _softwareVersionService.Get().Version;

        // The builder receives the app version, exam details, sessions and the three computer
        // identity values before Build produces the act that the private overload serializes.
        var act = _techReadyActBuilder
            .AddAppVersion(appVersion)
            .AddExamInfo(examInfo)
            .AddScanSessions(scanSessions)
            .AddComputerInfo(computerInfo)
            .AddComputerUniqueHash(computerUniqueHash)
            .AddComputerUniqueValue(computerUniqueValue)
            .Build();
        await SaveTechReadyActAsync(act, path);
    }

    /// <summary>
    /// Records the scanner in use through the scan service before generating protocol 15.
    /// </summary>
    public async Task SaveProtocol15Async(int examModuleId, string path)
    {
        var examInfo = await GetExamInfoAsync(examModuleId);
        await _scanService.LogUsedScannerAsync();

        var bytes = await GenerateProtocol15Async(examInfo);
        var reportFolder = Path.Combine(path, GetReportFolder(examInfo));
        if (!Directory.Exists(reportFolder)) Directory.CreateDirectory(reportFolder);
        // The file name is taken after GenerateProtocol15Async runs, because that method may fill
        // examInfo.AuditoriumCode, which the name then includes.
        var fileName = Path.Combine(reportFolder, GetProtocol15FileName(examInfo));
        _fileSaver.Save(fileName, bytes);
    }

    /// <summary>
    /// Lays out the given notifications as text in a PDF, one block per auditorium group, followed
    /// by the blank names scanned in every group except the staff one.
    /// </summary>
    public async Task SaveNotificationReportAsync(int examModuleId, List<NotificationList> notifications, string path)
    {
        var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
        var station = await _settingsService.GetStationAsync();

        var res = new StringBuilder();

        foreach (var auditory in notifications)
        {
            // Header per group: the staff code gives "Штаб", the test code gives the test scanning
            // label, and any other code is padded to four digits, e.g. 7 becomes "Аудитория -
            // 0007".
            res.AppendLine(
                "    " + (auditory.AuditoriumCode == (int)AuditoriumCodes.Staff
                    ? "Штаб"
                    : auditory.AuditoriumCode == (int)AuditoriumCodes.Test
                        ? "Тестовое сканирование"
                        : $"Аудитория - {auditory.AuditoriumCode:0000}"));

            foreach (var item in auditory.Items)
            {
                res.AppendLine(item.Message);
            }
        }

        // The second section leaves out the staff group and sorts by auditorium code; if nothing
        // remains, that section is skipped entirely.
        var auditoriums =
            notifications.Where(i => i.AuditoriumCode != (int)AuditoriumCodes.Staff).OrderBy(i => i.AuditoriumCode).ToList();

        if (auditoriums.Any())
        {
            res.AppendLine();
            res.AppendLine("Отсканированные изображения");

            foreach (var auditory in auditoriums)
            {
                // ScanStats.None is passed as the filter for the scans of each listed auditorium
                // exam.
                var scans = await _scanService.GetScansAsync(auditory.ScanAuditoriumExamId, ScanStats.None);

                if (auditory.AuditoriumCode == (int)AuditoriumCodes.Test)
                {
                    res.AppendLine("Тестовое сканирование");
                }
                else
                {
                    res.AppendLine($"\tАудитория {auditory.AuditoriumCode:0000}");
                }

                res.AppendLine("\t\tВсе изображения");

                // Scans are ordered by Order and numbered from 1 on one space-separated line, e.g.
                // blanks A and B give "1. A 2. B".
                res.AppendLine("\t\t\t" + string.Join(
                    " ",
                    scans
                        .OrderBy(s => s.Order)
                        .Select(
                            (s, idx) => $"{idx + 1}. {s.BlankName}")));
            }
        }

        // The whole text goes into a new PDF with font size 14.
        var bytes = _pdfBuilder
            .Create()
            .AddText(res.ToString(), 14)
            .ToByteArray();

        // Unlike the protocol PDFs, this file is written directly under path rather than inside
        // the report folder.
        _fileSaver.Save(Path.Combine(path, GetNotificationReportFileName(station, examModule)), bytes);
    }

    /// <summary>
    /// Saves protocol 1501 for the given end-of-exam reason; the name is built by
    /// GetProtocol15FileName, in the same report folder as protocol 15.
    /// </summary>
    public async Task SaveProtocol1501Async(int examModuleId, EndExamReason endExamReason, string path)
    {
        var examInfo = await GetExamInfoAsync(examModuleId);
        var bytes = await GenerateProtocol1501Async(examInfo, endExamReason);
        var reportFolder = Path.Combine(path, GetReportFolder(examInfo));
        if (!Directory.Exists(reportFolder)) Directory.CreateDirectory(reportFolder);
        var fileName = Path.Combine(reportFolder, GetProtocol15FileName(examInfo));
        _fileSaver.Save(fileName, bytes);
    }

    /// <summary>
    /// Serializes a scanner journal that combines station and exam details, computer identity, the
    /// staff exam protocol's end reason and per-auditorium scan statistics with their sessions.
    /// </summary>
    public async Task SaveJournalAsync(int examModuleId, string path)
    {
        var examInfo = await GetExamInfoAsync(examModuleId);
        var now = DateTime.Now;
        var scanAuditoriums = await _scanAuditoriumService.GetScanAuditoriumsAsync(examModuleId);

        var computerUniqueHash = await _computerInfoService.GetComputerUniqueHashAsync();
        var computerUniqueHashValue = await _computerInfoService.GetComputerUniqueHashValueAsync();

        var computerInfo = await _computerInfoService.GetComputerInfoAsync();

        // The exam protocol is requested with the Staff module type whatever the type of this exam
        // module is.
        var scanProtocol = await _finishExamService.GetExamProtocolAsync(
            examModuleId,
            ExamManagement.Application.Contracts.Enums.ModuleType.Staff);

        var allScanSessions = new List<ScanSession>();
        var auditoriums = new List<Kim.ProtocolEntities.Items.ScanAuditoriumInfo>();

        // Auditoriums are processed in code order, so Auditoriums in the journal keeps that order,
        // and ScanSessions lists sessions grouped by auditorium in the same order.
        foreach (var auditory in scanAuditoriums.OrderBy(a => a.Code))
        {
            var stats = await _scanStatsService.GetStatItemsAsync(auditory.Id);
            var sessions = await _scanService.GetSessionsAsync(auditory.Id);

            allScanSessions.AddRange(sessions);

            var auditoriumInfo = _mapper.Map<Kim.ProtocolEntities.Items.ScanAuditoriumInfo>(auditory);
            auditoriumInfo = _mapper.Map(stats, auditoriumInfo);
            // StartScan is the earliest session start and EndScan the latest session end; with no
            // sessions, both fall back to the default value of their type.
            auditoriumInfo.StartScan = sessions.OrderBy(s => s.StartDateTime).Select(s => s.StartDateTime)
                .FirstOrDefault();
            auditoriumInfo.EndScan = sessions.OrderByDescending(s => s.EndDateTime).Select(s => s.EndDateTime)
                .FirstOrDefault();

            auditoriums.Add(auditoriumInfo);
        }

        var journal = new Kim.ProtocolEntities.Protocols.ProtocolScannerReport
        {
            RegionCode = examInfo.RegionCode,
            StationCode = examInfo.StationCode,
            PositionNumber = examInfo.ComputerNumber,
            IsReserve = examInfo.IsReserve,
            SubjectCode = examInfo.SubjectCode,
            SubjectName = examInfo.SubjectName,
            ExamDate = examInfo.ExamDate,
            SoftVersion = _softwareVersionService.Get().Version,
            ExamType = _configService.ExamType,
            ComputerUniqueHash = computerUniqueHash,
            ComputerUniqueValue = computerUniqueHashValue,
            ComputerInfo = computerInfo,
            NoScanReason = (int)_mapper.Map<Kim.Common.Infrastructure.Enums.EndExamReason>(scanProtocol.EndExamReason),
            ScanSessions = _mapper.Map<List<Kim.ProtocolEntities.Items.ScanSessionInfo>>(allScanSessions),
            Auditoriums = auditoriums.ToArray(),
            CreateDate = now,
            StationVersion = Kim.ProtocolEntities.Enums.StationVersion.Scan
        };

        // The journal is stored in serialized binary form, not as a PDF; the name comes from the
        // journal itself with the configured prefix.
        var bytes = await _serializer.SerializeAsync(journal);
        var reportFolder = GetReportFolder(examInfo);
        // The path is path, then the report folder, then the report name; no directory is created
        // before saving here.
        var fileName = Path.Combine(path, reportFolder, journal.GetReportName(_configService.ReportPrefix));

        _fileSaver.Save(fileName, bytes);
    }

    /// <summary>
    /// Refuses to print when no printer is configured, before any report is generated, then prints
    /// protocol 0102 with the fixed printing options.
    /// </summary>
    public async Task PrintProtocol0102Async(int examModuleId)
    {
        var printer = await GetPrinterAsync();

        if (printer == null)
        {
            throw new InvalidOperationException("Принтер не настроен");
        }

        var examInfo = await GetExamInfoAsync(examModuleId);
        var bytes = await GenerateProtocol0102(examInfo);

        _printingService.Print(printer, GetPrinterOptions(), "Протокол 15", bytes);
    }

    /// <summary>
    /// Same flow as the other print methods, generating protocol 15 pages from the current exam
    /// data.
    /// </summary>
    public async Task PrintProtocol15Async(int examModuleId)
    {
        var printer = await GetPrinterAsync();

        if (printer == null)
        {
            throw new InvalidOperationException("Принтер не настроен");
        }

        var examInfo = await GetExamInfoAsync(examModuleId);
        var bytes = await GenerateProtocol15Async(examInfo);

        _printingService.Print(printer, GetPrinterOptions(), "Протокол 15", bytes);
    }

    /// <summary>
    /// Same flow for protocol 1501, with the end-of-exam reason passed into the report model.
    /// </summary>
    public async Task PrintProtocol1501Async(int examModuleId, EndExamReason endExamReason)
    {
        var printer = await GetPrinterAsync();

        if (printer == null)
        {
            throw new InvalidOperationException("Принтер не настроен");
        }

        var examInfo = await GetExamInfoAsync(examModuleId);
        var bytes = await GenerateProtocol1501Async(examInfo, endExamReason);

        _printingService.Print(printer, GetPrinterOptions(), "Протокол 1501", bytes);
    }

    /// <summary>
    /// Uses the same printer lookup as the print methods, so true here means they get past their
    /// printer check.
    /// </summary>
    public async Task<bool> CanPrintAsync()
    {
        return await GetPrinterAsync() != null;
    }

    /// <summary>
    /// Station settings are read even when the module lookup fails; a missing module throws before
    /// any mapping takes place.
    /// </summary>
    private async Task<ExamInfo> GetExamInfoAsync(int examModuleId)
    {
        var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
        var station = await _settingsService.GetStationAsync();

        if (examModule == null)
        {
            throw new InvalidOperationException($"Exam module not found. Id = {examModuleId}");
        }

        // Here the station is mapped first and the exam module onto it, so module values win on
        // shared members.
        var examInfo = _mapper.Map<ExamInfo>(station);
        examInfo = _mapper.Map<ExamModule, ExamInfo>(examModule, examInfo);
        examInfo.ExamType = _configService.ExamType;

        // Only Scan modules get an auditorium code here, taken from their single auditorium; it
        // stays null when none is found.
        if (examModule.ModuleType == ExamManagement.Application.Contracts.Enums.ModuleType.Scan)
        {
            var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examInfo.ExamModuleId, false);
            examInfo.AuditoriumCode = auditorium?.Code;
        }

        return examInfo;
    }

    /// <summary>
    /// Renders protocol 15 as one PDF page per ten auditoriums, each page stamped with its own QR
    /// string, then merges the pages.
    /// </summary>
    private async Task<byte[]> GenerateProtocol15Async(ExamInfo examInfo)
    {
        // Captured once, so every page's QR string carries the same hour.
        var now = DateTime.Now;
        var scanSession = await _scanService.GetSessionInfoAsync(examInfo.ExamModuleId);
        var scanAuditoriums = await _scanAuditoriumService.GetScanAuditoriumsAsync(examInfo.ExamModuleId);

        if (examInfo.AuditoriumCode == null || examInfo.AuditoriumCode == 0)
        {
            // Для ШТАБ взять любую аудиторию
            var keyAuditoriums = await _symmetricKeyService.GetKeyAuditoriumsAsync(examInfo.ExamModuleId);

            // The first key auditorium takes priority; a Scan module falls back to its first scan
            // auditorium, and otherwise the code is left as it was.
            if (keyAuditoriums != null && keyAuditoriums.Any())
            {
                examInfo.AuditoriumCode = keyAuditoriums.First().Code;
            }
            else if (examInfo.ModuleType == ModuleType.Scan)
            {
                examInfo.AuditoriumCode = scanAuditoriums.FirstOrDefault()?.Code;
            }
        }

        examInfo.ExamType = _configService.ExamType;

        var auditoriums = new List<AuditoriumStatRow>();

        foreach (var auditory in scanAuditoriums.OrderBy(a => a.Code))
        {
            var stats = await _scanStatsService.GetStatItemsAsync(auditory.Id);
            var notifications = await _notificationService.GetNotificationsAsync(auditory.Id);

            var auditoriumRow = _mapper.Map<AuditoriumStatRow>(auditory);

            auditoriumRow = _mapper.Map(stats, auditoriumRow);
            // ExportForbidden counts the notifications that cannot be exported, and MismatchBlanks
            // is set when any notification has code 12.
            auditoriumRow.ExportForbidden = notifications.Count(e => !e.CanExport);
            auditoriumRow.MismatchBlanks = notifications.Any(f => f.NotificationCode == 12);

            auditoriums.Add(auditoriumRow);
        }

        // Example: 23 auditoriums give (23 + 9) / 10 = 3 pages; 10 or fewer, including none, give
        // a single page, which is then built with an empty list.
        var pageCount = auditoriums.Count > 10 ? (auditoriums.Count + 9) / 10 : 1;
        var pages = new List<byte[]>();

        var templateSource =
            examInfo.ModuleType != ModuleType.Staff
                ? (IStringResource)_protocol15Source
                : _protocol15StaffSource;

        for (int i = 0; i < pageCount; i++)
        {
            var list = auditoriums.Skip(i * 10).Take(10).ToList();

            // The same injected builder is filled again for every page with the same exam and
            // session data, only the auditorium slice and page numbers change.
            var model = _protocol15ReportModelBuilder
                .AddExamInfo(examInfo)
                .AddScanSessionInfo(_mapper.Map<Scan.Domain.Shared.Models.Reports.ScanSessionInfo>(scanSession))
                .AddAuditoriums(list)
                .AddPageInfo(i + 1, pageCount)
                .Build();

            var report = await _reportBuilder.BuildAsync(model, templateSource);

            // Form code 1500 is used in the QR string while the page number and total are passed
            // so each page is distinguishable.
            var qrData = await GetQrData("1500", examInfo, now, i + 1, pageCount);

            var reportWithQr = _pdfBuilder.Load(report).AddQr(qrData, 3, 25, 680).ToByteArray();
            pages.Add(reportWithQr);
        }

        // Pages are merged in the order they were built, page 1 first.
        return _pdfBuilder.MergePdf(pages);
    }

    /// <summary>
    /// Builds the single-page protocol 1501 from exam info and the end-of-exam reason, with a QR
    /// string for form 1501 on page 1 of 1.
    /// </summary>
    private async Task<byte[]> GenerateProtocol1501Async(ExamInfo examInfo, EndExamReason endExamReason)
    {
        var now = DateTime.Now;
        var model = _protocol1501ReportModelBuilder.AddExamInfo(examInfo).AddEndExamReason(endExamReason).Build();

        var report = await _reportBuilder.BuildAsync(
            model,
            _protocol1501Source);

        var qrData = await GetQrData("1501", examInfo, now);

        return _pdfBuilder.Load(report).AddQr(qrData, 3, 25, 680).ToByteArray();
    }

    private string GetNotificationReportFileName(Station station, ExamModule examModule)
    {
        // Builds a name like IncorrectData_prefix_region_station_date_subject-ABC_computer.pdf;
        // Substring(0, 3) throws when SubjectName has fewer than three characters.
        var fileName =
            $"IncorrectData_{_configService.ReportPrefix}_{station.RegionCode:00}_{station.StationCode:0000}_{examModule.ExamDate:yyyyMMdd}_{examModule.SubjectCode:00}-{examModule.SubjectName.Substring(0, 3).ToUpper()}_{station.ComputerNumber:000}.pdf";

        return fileName;
    }

    private string GetProtocol0102FileName(ExamInfo examInfo)
    {
        // Region is padded to two digits, station to four, computer number to three, e.g. region
        // 5, station 12, computer 4 give "05", "0012", "004"; staff modules add "_Штаб" and
        // reserve stations "_Резерв".
        var fileName =
            $"PROTOCOL_SCAN_{_configService.ReportPrefix}_{examInfo.RegionCode:00}_{examInfo.StationCode:0000}_{examInfo.ExamDate:yyyyMMdd}" +
            $"_{examInfo.SubjectCode:00}-{examInfo.SubjectName.Substring(0, 3).ToUpper()}" +
            $"{(examInfo.ModuleType == ModuleType.Staff ? "_Штаб" : string.Empty)}_{examInfo.ComputerNumber:000}{(examInfo.IsReserve ? "_Резерв" : "")}.pdf";

        return fileName;
    }

    private string GetProtocol15FileName(ExamInfo examInfo)
    {
        // Staff modules always get "_Штаб"; others get the four-digit auditorium code, e.g. 12
        // becomes "_0012", or nothing when the code is null.
        var auditorium = examInfo.ModuleType == ModuleType.Staff
            ? "_Штаб"
            : examInfo.AuditoriumCode != null
                ? $"_{examInfo.AuditoriumCode:0000}"
                : string.Empty;

        var fileName =
            $"PROTOCOL_SCAN_END_{_configService.ReportPrefix}_{examInfo.RegionCode:00}_{examInfo.StationCode:0000}_{examInfo.ExamDate:yyyyMMdd}" +
            $"_{examInfo.SubjectCode:00}-{examInfo.SubjectName.Substring(0, 3).ToUpper()}" +
            $"{auditorium}_{examInfo.ComputerNumber:000}{(examInfo.IsReserve ? "_Резерв" : "")}.pdf";

        return fileName;
    }

    /// <summary>
    /// Virtual so a subclass can change where the PDFs and journal land; by default the folder is
    /// PPE_Export_ plus the prefix, then region, station and exam date.
    /// </summary>
    protected virtual string GetReportFolder(ExamInfo examInfo)
    {
        return Path.Combine("PPE_Export_" + _configService.ReportPrefix,
            $"{examInfo.RegionCode:00}_{examInfo.StationCode:0000}_{examInfo.ExamDate:yyyyMMdd}");
    }

    /// <summary>
    /// Requires a completed test scan, as SaveTechReadyActAsync does, and puts the scanner
    /// description from it into protocol 0102.
    /// </summary>
    private async Task<byte[]> GenerateProtocol0102(ExamInfo examInfo)
    {
        var now = DateTime.Now;
        var testScanningInfo = await _testScanService.GetTestScanningInfoAsync(examInfo.ExamModuleId);

        if (testScanningInfo?.Completed != true)
        {
            throw new InvalidOperationException("Не выполено тестовое сканирование.");
        }

        // Joins vendor, model and name as "vendor model (name)"; Trim only removes outer spaces,
        // such as the one left when the vendor is empty.
        var scannerModel = $"{testScanningInfo.ScannerVendor} {testScanningInfo.ScannerModel} ({testScanningInfo.ScannerName})".Trim();

        var model = _protocol0102ReportModelBuilder
            .AddExamInfo(examInfo)
            .AddScanner(scannerModel)
            .Build();

        var report = await _reportBuilder.BuildAsync(
            model,
            _protocol0102Source);

        var qrData = await GetQrData("0102", examInfo, now);

        // The QR is placed at a slightly different vertical position than on protocols 15 and
        // 1501.
        return _pdfBuilder.Load(report).AddQr(qrData, 3, 25, 665).ToByteArray();
    }

    /// <summary>
    /// Builds the numeric QR string; page and total default to 1 for single-page protocols.
    /// </summary>
    private async Task<string> GetQrData(
        string formCode,
        ExamInfo examInfo,
        DateTime now,
        int currentPage = 1,
        int totalPage = 1)
    {
        // First throws when the subject list has no entry for the exam's subject code, so every
        // generated PDF requires a known subject.
        var subject = (await _subjectSource.GetSubjectsAsync()).First(s => s.SubjectCode == examInfo.SubjectCode);
        // DanPsk and GosPsk blank sets give "1", every other blank set gives "0".
        var blankTypeNumber = subject.BlankSetType == BlankSetType.DanPsk || subject.BlankSetType == BlankSetType.GosPsk
            ? "1"
            : "0";

        // Order is form code, blank type, page and total as two digits each, exam month and day,
        // subject, region, station, four-digit auditorium (0000 when null), a literal 0, then
        // month, day and hour of now; page 2 of 3 contributes "0203".
        var qrData =
            $"{formCode}" +
            $"{blankTypeNumber}{currentPage:00}{totalPage:00}{examInfo.ExamDate:MMdd}{examInfo.SubjectCode:00}" +
            $"{examInfo.RegionCode:00}{examInfo.StationCode:0000}{examInfo.AuditoriumCode.GetValueOrDefault():0000}0{now:MMddHH}";

        return qrData;
    }

    /// <summary>
    /// The act decides its own folder and file name from the report prefix; the folder is created
    /// under reportFolder when missing, then the serialized act is saved.
    /// </summary>
    private async Task SaveTechReadyActAsync(ActReport act, string reportFolder)
    {
        var folderPath = Path.Combine(reportFolder, act.GetReportFolder(_configService.ReportPrefix));

        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }

        var fileName = Path.Combine(folderPath, act.GetReportName(_configService.ReportPrefix));
        var bytes = await _serializer.SerializeAsync(act);
        _fileSaver.Save(fileName, bytes);
    }

    /// <summary>
    /// Looks up the equipment registered as a printer and maps it to a PrinterDto; callers treat a
    /// null result as no printer configured.
    /// </summary>
    private async Task<PrinterDto?> GetPrinterAsync()
    {
        var printer = await _equipmentService.GetEquipmentAsync(EquipmentType.Printer);
        return _mapper.Map<PrinterDto>(printer);
    }

    /// <summary>
    /// Returns a new options object each time: one monochrome, high-quality, portrait copy printed
    /// on both sides along the long edge.
    /// </summary>
    private PrintingOptionsDto GetPrinterOptions()
    {
        return new PrintingOptionsDto
        {
            Color = ColorType.Monochrome,
            Quality = QualityType.High,
            Sides = SidesType.TwoSidedLongEdge,
            NumberOfCopies = 1,
            Orientation = OrientationType.Portrait
        };
    }
}
