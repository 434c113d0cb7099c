/*
 * Prints a demo KIM PDF on the configured printer and records or resets test-print results. Print
 * looks up the printer equipment, builds the PDF through GenerateKimAsync and hands it to the
 * platform printing service with fixed options. GenerateKimAsync gathers the exam module, station
 * settings, auditorium, machine hash and subject, then passes them through the builder's read,
 * configure and build chain. Saving and resetting results are delegated to the test-print info
 * service, so Print itself stores nothing.
 */
using AutoMapper;

using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;

using Microsoft.Extensions.Logging;

using Print.Application.Contracts.Models;
using Print.Application.Contracts.Services;
using Print.Domain.Shared.Enums;
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Services;

using Scheduler.Core.Async;

using Shared.Application.Contracts.Services;

namespace Print.Application.Services;

internal class DemoKimPrintService : IDemoKimPrintService
{
    private readonly IAuditoriumService _auditoriumService;
    private readonly IConfigurationService _configService;
    private readonly IComputerInfoService _computerInfoService;
    private readonly IEquipmentService _equipmentService;
    private readonly IExamModulesService _examModuleService;
    private readonly IDemoKimBuilder _kimBuilder;
    private readonly ILogger<DemoKimPrintService> _logger;
    private readonly IMapper _mapper;
    private readonly ITestPrintInfoService _testPrintInfoService;
    private readonly ISubjectSource _subjectSource;
    private readonly IPrintingService _printerService;
    private readonly ISettingsService _settingsService;

    public DemoKimPrintService(IConfigurationService configService, IComputerInfoService computerInfoService,
        IEquipmentService equipmentService, IExamModulesService examModuleService, ISettingsService settingsService,
        IAuditoriumService auditoriumService,
        IDemoKimBuilder kimBuilder,
        IPrintingService printerService, ITestPrintInfoService printerInfoService, ISubjectSource subjectSource,
        IMapper mapper,
        ILogger<DemoKimPrintService> logger)
    {
        _configService = configService;
        _computerInfoService = computerInfoService;
        _equipmentService = equipmentService;
        _examModuleService = examModuleService;
        _settingsService = settingsService;
        _auditoriumService = auditoriumService;
        _kimBuilder = kimBuilder;
        _printerService = printerService;
        _testPrintInfoService = printerInfoService;
        _subjectSource = subjectSource;
        _mapper = mapper;
        _logger = logger;
    }

    public async Task<PrintKimInfo> Print(int examModuleId, string? hostUrlParam = null,
        string? hostErrorPathParam = null)
    {
        // With no printer equipment stored, the method throws before any PDF work starts;
        // otherwise the stored entity is mapped to PrinterDto for the printing service.
        var printerEntity = await _equipmentService.GetEquipmentAsync(EquipmentType.Printer);
        if (printerEntity == null)
        {
            throw new InvalidOperationException("Принтер не настроен");
        }

        var printer = _mapper.Map<PrinterDto>(printerEntity);

        var result = await GenerateKimAsync(examModuleId);
        var options = new PrintingOptionsDto
        {
            //Для демо-версии принудительно задаём параметры печати
            Color = ColorType.Monochrome,
            Quality = QualityType.Draft,
            Sides = SidesType.OneSided,
            NumberOfCopies = 1,
            Orientation = OrientationType.Portrait
        };
        // On Linux, a failed native print throws InvalidOperationException, which propagates out
        // of this method before any PrintKimInfo is built.
        _printerService.Print(printer, options, "DemoKim", result.Pdf, hostUrlParam, hostErrorPathParam);
        // The returned info carries local time, the printer's name and the page count of the
        // generated PDF, with Success set to false; it can be persisted through
        // SavePrintResultAsync.
        return new PrintKimInfo
        {
            ExamModuleId = examModuleId,
            PrintDate = DateTime.Now,
            PrinterName = printer.Name,
            PageCount = result.PageCount,
            Success = false
        };
    }

    public async Task<KimPdf> GenerateKimAsync(int examModuleId)
    {
        // The three lookups run one after another, and the exam module is checked for null only
        // after the station and auditorium lookups have completed.
        var examModule = await _examModuleService.GetExamModuleAsync(examModuleId);
        var station = await _settingsService.GetStationAsync();
        var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examModuleId, false);
        if (examModule == null)
        {
            throw new InvalidOperationException($"Exam module not found. Id = {examModuleId}");
        }

        var computerUniqueHash = await _computerInfoService.GetComputerUniqueHashAsync();

        // The whole subject directory is loaded and matched on SubjectCode; if codes repeat, the
        // first match wins, and no match throws.
        var subjectList = (await _subjectSource.GetSubjectsAsync()).ToList();
        var subject = subjectList.FirstOrDefault(s => s.SubjectCode == examModule.SubjectCode);

        if (subject == null)
        {
            throw new InvalidOperationException($"В справочнике отсутствует предмет с кодом {examModule.SubjectCode}");
        }

        var examInfo = new ExamInfo
        {
            RegionCode = station.RegionCode,
            StationCode = station.StationCode,
            ComputerNumber = station.ComputerNumber,
            AuditoriumCode = auditorium.IsReserve ? 0 : auditorium.Code ?? 0,
            Subject = subject,
            ExamDate = examModule.ExamDate,
            IsReserve = examModule.IsReserve,
            ExamType = _configService.ExamType,
            ComputerUniqueHash = computerUniqueHash
        };

        // The builder is used fluently: ReadKimMetadata is awaited first, then structure
        // configuration and Build each work on the object returned by the step before.
        return (await _kimBuilder.ReadKimMetadata(examInfo))
            .ConfigureKimStructure()
            .Build();
    }

    public async Task<PrintKimInfo> SavePrintResultAsync(PrintKimInfo printKimResult)
    {
        return await _testPrintInfoService.SaveAsync(printKimResult);
    }

    public async Task ResetTestPrintAsync(int examModuleId)
    {
        // Resetting is keyed only by the exam module id; which stored records are cleared is
        // decided by the test-print info service.
        await _testPrintInfoService.ResetAsync(examModuleId);
    }
}
