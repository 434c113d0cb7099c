/*
 * Overrides the base report service's protocol 23 printing and saving so that, for exam modules
 * whose subject type is Main, a check page is appended after the generated report. Both overrides
 * build the report with the base GenerateProtocol23Async, get the page bytes from
 * GetCheckPageAsync, and combine them with PdfBuilder.MergePdf. The print path sends the merged
 * PDF to the station printer with fixed options. The save path writes it into a per-station,
 * per-module folder under the given path. GetCheckPageAsync fills an ExamInfo from station
 * settings, the module, its auditorium, configuration, subject data and a computer hash, then
 * hands it to the test page service.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Print.Application.Contracts.Models;
using Print.Application.Contracts.Services;
using Print.Domain.Shared.Enums;
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Reports;
using Reports.Application.Services.PrintProtocol;
using Reports.Application.Services.ReportModel;
using Reports.Domain.Contracts.Services;
using Scheduler.Core.Async;
using Scheduler.Core.Enums;
using Shared.Application.Contracts.Services;
using Shared.Domain.Contracts.Pdf;
using SymmetricKeys.Application.Contracts.Services;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using PrintServices = Print.Application.Services;

namespace Print.Application.Ege.Services;

internal class ReportService : PrintServices.ReportService
{
    private readonly IComputerInfoService _computerInfoService;
    private readonly ITestPagePrintService _testPagePrintService;

    /// <summary>
    /// Every dependency except the test page and computer info services goes straight to the base
    /// class; the logger keeps the base class's type, so log entries use its category.
    /// </summary>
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
        ITestPagePrintService testPagePrintService,
        IComputerInfoService computerInfoService,
        IFileSaver fileSaver,
        IMapper mapper,
        ILogger<PrintServices.ReportService> logger)
        : base(printingService,
            configService,
            settingsService,
            testPrintInfoService,
            tokenCertificateService,
            examModulesService,
            symmetricKeyService,
            auditoriumService,
            audioService,
            equipmentService,
            internetPackageService,
            printQueueService,
            finishExamService,
            reportBuilder,
            protocol0101Source,
            protocol23Source,
            protocol2301Source,
            subjectSource,
            pdfBuilder,
            reportModelFactory,
            printProtocolFactory,
            fileSaver,
            mapper,
            logger)
    {
        _testPagePrintService = testPagePrintService;
        _computerInfoService = computerInfoService;
    }

    public override async Task PrintProtocol23Async(int examModuleId)
    {
        var examModule = await ExamModulesService.GetExamModuleAsync(examModuleId);
        var printer = await GetPrinterAsync();
        // Fixed job settings: one portrait, monochrome copy printed on both sides along the long
        // edge.
        var options = new PrintingOptionsDto
        {
            Color = ColorType.Monochrome,
            Quality = QualityType.Normal,
            Sides = SidesType.TwoSidedLongEdge,
            NumberOfCopies = 1,
            Orientation = OrientationType.Portrait
        };

        var report = await GenerateProtocol23Async(examModuleId);
        // Non-Main subjects get an empty byte array instead of a check page, so the merge call
        // keeps the same two-element shape either way.
        var checkPage = examModule.SubjectType == SubjectType.Main
            ? await GetCheckPageAsync(examModuleId)
            : Array.Empty<byte>();

        // The report comes first and the check page second, so the check page is printed after the
        // protocol.
        var content = PdfBuilder.MergePdf(new[] { report, checkPage });
        PrintingService.Print(printer,
            options,
            "Протокол 23",
            content);
    }

    public override async Task SaveProtocol23Async(int examModuleId, string path)
    {
        var station = await SettingsService.GetStationAsync();
        var examModule = await ExamModulesService.GetExamModuleAsync(examModuleId);
        // The module is needed for both the subject type check and the folder and file names, so a
        // missing one stops the save.
        if (examModule == null)
        {
            throw new InvalidOperationException($"Exam Module not found by Id {examModuleId}");
        }

        var report = await GenerateProtocol23Async(examModuleId);
        var checkPage = examModule.SubjectType == SubjectType.Main
            ? await GetCheckPageAsync(examModuleId)
            : Array.Empty<byte>();

        var content = PdfBuilder.MergePdf(new[] { report, checkPage });
        // The folder is created on demand, so saving to a fresh path works without preparing
        // subfolders.
        var reportFolderPath = Path.Combine(path, GetReportFolder(station, examModule));
        if (!Directory.Exists(reportFolderPath))
        {
            Directory.CreateDirectory(reportFolderPath);
        }

        var fileName = Path.Combine(reportFolderPath, GetProtocol23FileName(station, examModule));
        FileSaver.Save(fileName, content);
    }

    private async Task<byte[]> GetCheckPageAsync(int examModuleId)
    {
        var printer = await GetPrinterAsync();
        var examModule = await ExamModulesService.GetExamModuleAsync(examModuleId);
        var settings = await SettingsService.GetStationAsync();
        var auditorium = await AuditoriumService.GetSingleAuditoriumAsync(examModuleId);
        if (examModule == null)
        {
            throw new InvalidOperationException($"Exam module not found. Id = {examModuleId}");
        }

        // The auditorium must exist and have a code; either failure throws before any subject
        // lookup or mapping runs.
        if (auditorium is null or { Code: null })
        {
            throw new InvalidOperationException("Не задана аудитория");
        }

        var subjects = await SubjectSource.GetSubjectsAsync();
        // First throws if no subject matches the module's subject code.
        var subject = subjects.First(s => s.SubjectCode == examModule.SubjectCode);
        var computerUniqueHash = await _computerInfoService.GetComputerUniqueHashAsync();
        // Each Map call writes onto the same ExamInfo in turn, so members mapped from the module,
        // and then from the auditorium, overwrite values set earlier from the station settings.
        var examInfo = Mapper.Map<ExamInfo>(settings);
        examInfo = Mapper.Map(examModule, examInfo);
        examInfo = Mapper.Map(auditorium, examInfo);
        // These assignments come after the mapping so exam type, subject and hash cannot be
        // overwritten by it.
        examInfo.ExamType = ConfigService.ExamType;
        examInfo.Subject = subject;
        examInfo.ComputerUniqueHash = computerUniqueHash;
        // A null printer passes a null name instead of throwing; the current local time goes to
        // the blank generator.
        return await _testPagePrintService.GetTestBlank(printer?.Name, examInfo, DateTime.Now);
    }
}
