/*
 * Produces the protocol 23 PDF of one exam module and either prints it or saves it to disk.
 * GenerateProtocol23Async loads the module, station, single auditorium and print requests, and
 * fills a report model from the first three. It renders that model with Protocol23Source, renders
 * an attachment with Protocol2301Source from the same model plus one row per used KIM copy, and
 * merges both PDFs. PrintProtocol23Async and SaveProtocol23Async both call it and differ only in
 * where the bytes go. The dependencies are protected properties and the methods are virtual, so a
 * subclass can replace any step.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using Microsoft.Extensions.Logging;
using Print.Application.Contracts.Models;
using Print.Application.Contracts.Services;
using Print.Domain.Shared.Enums;
using Print.Domain.Shared.Reports;
using Reports.Application.Services.PrintProtocol;
using Reports.Application.Services.ReportModel;
using Reports.Domain.Contracts.Models;
using Reports.Domain.Contracts.Services;
using Scheduler.Core.Async;
using Shared.Application.Contracts.Services;
using Shared.Domain.Contracts.Pdf;
using SymmetricKeys.Application.Contracts.Services;
using Kim.Extension;
using PrintKimStatus = Print.Application.Contracts.Enums.PrintKimStatus;

namespace Print.Application.Services;

/// <summary>
/// Protocol 23 of an exam module: the print protocol (exam, station, auditorium) with its attachment
/// 2301, the list of the printed KIM copies. The exam versions derive from it.
/// </summary>
public class ReportService : IReportService
{
    public ReportService(IPrintingService printingService,
        IConfigurationService configService,
        ISettingsService settingsService,
        ITestPrintInfoService testPrintInfoService,
        ITokenCertificateService tokenCertificateService,
        IExamModulesService examModulesService,
        ISymmetricKeyService symmetricKeyService,
        IAuditoriumService auditoriumService,
        Audio.Application.Contracts.Services.IAudioService audioService,
        IEquipmentService equipmentService,
        IInternetPackageService internetPackageService,
        IPrintQueueService printQueueService,
        IFinishExamService finishExamService,
        IReportBuilder reportBuilder,
        IProtocol0101Source protocol0101Source,
        IProtocol23Source protocol23Source,
        IProtocol2301Source protocol2301Source,
        ISubjectSource subjectSource,
        IPdfBuilder pdfBuilder,
        IReportModelFactory reportModelFactory,
        IPrintProtocolFactory printProtocolFactory,
        IFileSaver fileSaver,
        IMapper mapper,
        ILogger<ReportService> logger)
    {
        PrintingService = printingService;
        ConfigService = configService;
        SettingsService = settingsService;
        TestPrintInfoService = testPrintInfoService;
        TokenCertificateService = tokenCertificateService;
        ExamModulesService = examModulesService;
        SymmetricKeyService = symmetricKeyService;
        AuditoriumService = auditoriumService;
        AudioService = audioService;
        EquipmentService = equipmentService;
        InternetPackageService = internetPackageService;
        PrintQueueService = printQueueService;
        FinishExamService = finishExamService;
        ReportBuilder = reportBuilder;
        Protocol0101Source = protocol0101Source;
        Protocol23Source = protocol23Source;
        Protocol2301Source = protocol2301Source;
        SubjectSource = subjectSource;
        PdfBuilder = pdfBuilder;
        ReportModelFactory = reportModelFactory;
        PrintProtocolFactory = printProtocolFactory;
        FileSaver = fileSaver;
        Mapper = mapper;
        Logger = logger;
    }

    protected IPrintingService PrintingService { get; }
    protected IConfigurationService ConfigService { get; }
    protected ISettingsService SettingsService { get; }
    protected ITestPrintInfoService TestPrintInfoService { get; }
    protected ITokenCertificateService TokenCertificateService { get; }
    protected IExamModulesService ExamModulesService { get; }
    protected ISymmetricKeyService SymmetricKeyService { get; }
    protected IAuditoriumService AuditoriumService { get; }
    protected Audio.Application.Contracts.Services.IAudioService AudioService { get; }
    protected IEquipmentService EquipmentService { get; }
    protected IInternetPackageService InternetPackageService { get; }
    protected IPrintQueueService PrintQueueService { get; }
    protected IFinishExamService FinishExamService { get; }
    protected IReportBuilder ReportBuilder { get; }
    protected IProtocol0101Source Protocol0101Source { get; }
    protected IProtocol23Source Protocol23Source { get; }
    protected IProtocol2301Source Protocol2301Source { get; }
    protected ISubjectSource SubjectSource { get; }
    protected IPdfBuilder PdfBuilder { get; }
    protected IReportModelFactory ReportModelFactory { get; }
    protected IPrintProtocolFactory PrintProtocolFactory { get; }
    protected IFileSaver FileSaver { get; }
    protected IMapper Mapper { get; }
    protected ILogger<ReportService> Logger { get; }

    public virtual async Task<byte[]> GenerateProtocol23Async(int examModuleId)
    {
        // A missing module ends the call with InvalidOperationException before any other service
        // is asked.
        var examModule = await ExamModulesService.GetExamModuleAsync(examModuleId)
            ?? throw new InvalidOperationException($"Exam module not found. Id = {examModuleId}");
        var station = await SettingsService.GetStationAsync();
        var auditorium = await AuditoriumService.GetSingleAuditoriumAsync(examModuleId);
        var requests = await PrintQueueService.GetPrintKimRequestsAsync(examModuleId);

        // The Set calls chain on the model from the factory; GetModel is read again for the
        // attachment, so both documents are rendered from the same filled model.
        var model = ReportModelFactory.CreateModel<ReportModel>()
            .Set(examModule)
            .Set(station)
            .Set(auditorium);
        var report = await ReportBuilder.BuildAsync(model.GetModel(), Protocol23Source);
        // Flattens all requests into one row per used copy. A copy from a request whose IsMain is
        // false is marked as an additional print, the date is formatted like 01.06.2024 14:05, and
        // the status is turned into text by GetDescription.
        var kims = requests.SelectMany(r => r.UsedKims.Select(k => new
        {
            k.KimNumber,
            k.PageCount,
            k.PrinterName,
            PrintDate = $"{k.PrintDate:dd.MM.yyyy HH:mm}",
            IsAdditionalPrint = !r.IsMain,
            Status = k.Status.GetDescription()
        })).ToList();
        // PrintedCount counts only copies with status Printed across all requests, so one request
        // with two Printed copies and one Conflict copy lists three rows but shows 2.
        var attachment = await ReportBuilder.BuildAsync(new
        {
            Report = model.GetModel(),
            Kims = kims,
            PrintedCount = requests.SelectMany(r => r.UsedKims).Count(k => k.Status == PrintKimStatus.Printed)
        }, Protocol2301Source);
        // The protocol pages come first and the attachment after, in the order of the array.
        return PdfBuilder.MergePdf(new[] { report, attachment });
    }

    public virtual async Task PrintProtocol23Async(int examModuleId)
    {
        // Throws InvalidOperationException when no printer is configured, before the PDF is
        // generated.
        var printer = await GetPrinterAsync();
        var options = new PrintingOptionsDto
        {
            Color = ColorType.Monochrome,
            Quality = QualityType.Normal,
            Sides = SidesType.OneSided,
            NumberOfCopies = 1,
            Orientation = OrientationType.Portrait
        };
        // Prints one monochrome, single-sided, portrait copy, with the host parameters left at
        // their null defaults.
        PrintingService.Print(printer, options, "Протокол 23", await GenerateProtocol23Async(examModuleId));
    }

    public virtual async Task SaveProtocol23Async(int examModuleId, string path)
    {
        var station = await SettingsService.GetStationAsync();
        var examModule = await ExamModulesService.GetExamModuleAsync(examModuleId)
            ?? throw new InvalidOperationException($"Exam Module not found by Id {examModuleId}");
        // The report folder is created under path; CreateDirectory does nothing when the folder
        // already exists.
        var folder = Path.Combine(path, GetReportFolder(station, examModule));
        Directory.CreateDirectory(folder);
        // The PDF is generated only after the folder exists, and GenerateProtocol23Async loads the
        // module a second time.
        FileSaver.Save(Path.Combine(folder, GetProtocol23FileName(station, examModule)), await GenerateProtocol23Async(examModuleId));
    }

    /// <summary>
    /// PPE_Export_{PREFIX}/{region}_{station}_{exam date}, as the other reports of the station.
    /// </summary>
    protected virtual string GetReportFolder(Station station, ExamModule examModule)
    {
        // The region is padded to two digits, the station to four and the date is written as
        // yyyyMMdd: prefix abc, region 5, station 123 and 1 June 2024 give
        // PPE_Export_ABC/05_0123_20240601.
        return Path.Combine($"PPE_Export_{ConfigService.ReportPrefix.ToUpper()}", $"{station.RegionCode:00}_{station.StationCode:0000}_{examModule.ExamDate:yyyyMMdd}");
    }

    /// <summary>
    /// E.g. PROTOCOL_23_ABC_05_0123_20240601_02_0007_004.pdf; reserve modules have no auditorium.
    /// </summary>
    protected virtual string GetProtocol23FileName(Station station, ExamModule examModule)
    {
        // Reserve modules get the literal "_Резерв" in place of the four-digit code; for a
        // non-reserve module with a null AuditoriumCode, the format gives an empty string and
        // leaves only the underscore.
        var auditorium = examModule.IsReserve ? "_Резерв" : $"_{examModule.AuditoriumCode:0000}";
        // The subject is padded to two digits and the computer number to three, and the prefix is
        // upper-cased as in the folder name.
        return $"PROTOCOL_23_{ConfigService.ReportPrefix.ToUpper()}_{station.RegionCode:00}_{station.StationCode:0000}_{examModule.ExamDate:yyyyMMdd}_{examModule.SubjectCode:00}{auditorium}_{station.ComputerNumber:000}.pdf";
    }

    protected async Task<PrinterDto> GetPrinterAsync()
    {
        // The stored printer equipment is mapped to the PrinterDto that the print call takes; when
        // none is stored, this throws InvalidOperationException.
        var equipment = await EquipmentService.GetEquipmentAsync(EquipmentType.Printer)
            ?? throw new InvalidOperationException("Принтер не настроен");
        return Mapper.Map<PrinterDto>(equipment);
    }
}
