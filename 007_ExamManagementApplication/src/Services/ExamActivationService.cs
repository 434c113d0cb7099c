/*
 * Derives a four-digit exam activation code from an exam module's date and its auditorium code. It
 * can render that code into a PDF notice, save the PDF to a folder, send it to the stored printer,
 * or check a typed code against it. GetActivationCodeAsync is the one place the code is computed;
 * building the PDF and validating both call it. Saving and printing both build the file through
 * CreateActivationCodeFileAsync, which reads station settings, the exam module and the auditorium
 * before laying out the text.
 */
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using AutoMapper;
using Microsoft.Extensions.Logging;
using Print.Application.Contracts.Models;
using Print.Application.Contracts.Services;
using Print.Domain.Shared.Enums;
using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;
using Shared.Domain.Contracts.Pdf;
using Scheduler.Core.Enums;
using File = Shared.Application.Contracts.Models.File;

namespace ExamManagement.Application.Services;

internal class ExamActivationService : IExamActivationService
{
    private readonly IAuditoriumService _auditoriumService;
    private readonly IEquipmentService _equipmentService;
    private readonly IPrintingService _printingService;
    private readonly IConfigurationService _configurationService;
    private readonly IExamModulesService _examModulesService;
    private readonly ILogger<ExamActivationService> _logger;
    private readonly IPdfBuilder _pdfBuilder;
    private readonly IFileSaver _fileSaver;
    private readonly IMapper _mapper;
    private readonly ISettingsService _settingsService;

    public ExamActivationService(IConfigurationService configurationService,
        ISettingsService settingsService,
        IExamModulesService examModulesService,
        IAuditoriumService auditoriumService,
        IEquipmentService equipmentService,
        IPrintingService printingService,
        IPdfBuilder pdfBuilder,
        IFileSaver fileSaver,
        IMapper mapper,
        ILogger<ExamActivationService> logger)
    {
        _configurationService = configurationService;
        _settingsService = settingsService;
        _examModulesService = examModulesService;
        _auditoriumService = auditoriumService;
        _equipmentService = equipmentService;
        _printingService = printingService;
        _pdfBuilder = pdfBuilder;
        _fileSaver = fileSaver;
        _mapper = mapper;
        _logger = logger;
    }

    public async Task<ActivationCode?> GetActivationCodeAsync(int examModuleId)
    {
        var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
        
        // Whether the auditorium exists, its reserve flag and its code decide which of the four
        // outcomes below is returned.
        var r = await _auditoriumService.GetSingleAuditoriumAsync(examModuleId, false);

        if (r == null)
        {
            return null;
        }

        if (!r.IsReserve && r.Code == null)
        {
            return null;
        }

        // A reserve auditorium without a code still yields a result, flagged as reserve with a
        // null code. A regular auditorium without a code yields null instead.
        if (r.IsReserve && r.Code == null)
        {
            return new ActivationCode{IsReserveAuditorium = true, Code = null};
        }
        
        // Example: a date of 15 March gives dateBase 1503, and auditorium code 12 is left-padded
        // with 5s to 5512. 1503 XOR 5512 is 4183, and 4183 times 29 plus 1258 is 122565, whose
        // last four characters make the code 2565.
        var dateBase = int.Parse($"{examModule.ExamDate:ddMM}");
        var numberBase = int.Parse($"{r.Code}".PadLeft(4, '5'));
        var s = $"{((dateBase ^ numberBase) * 29 + 1258):0000}";
        var activationCodeStr = s[^4..];

        return new ActivationCode { Code = activationCodeStr};
    }

    public async Task SaveActivationCodeFileASync(int examModuleId, string path)
    {
        var f = await CreateActivationCodeFileAsync(examModuleId);

        _fileSaver.Save(Path.Combine(path, f.Name), f.Data);
    }

    public async Task PrintActivationCodeFileAsync(int examModuleId)
    {
        // The printer is whatever Equipment record is stored under EquipmentType.Printer, mapped
        // to the print service's PrinterDto.
        var printerEntity = await _equipmentService.GetEquipmentAsync(EquipmentType.Printer);
        var printer = _mapper.Map<PrinterDto>(printerEntity);

        var f = await CreateActivationCodeFileAsync(examModuleId);

        var options = GetPrinterOptions();

        _printingService.Print(printer, options, f.Name, f.Data, null, null);
    }

    public async Task<File?> CreateActivationCodeFileAsync(int examModuleId)
    {
        // The exam type becomes the GIA number in the file name: Ege and GIA11 give 11, Oge gives
        // 9, and anything else gives 0.
        var add = _configurationService.ExamType switch
        {
            ExamType.Ege or ExamType.GIA11 => 11,
            ExamType.Oge => 9,
            _ => 0
        };

        var station = await _settingsService.GetStationAsync();

        var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);

        var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examModuleId, false);
        // Null is returned when the auditorium is missing or has no code, which includes reserve
        // auditoriums without a code.
        if (auditorium?.Code == null)
        {
            return null;
        }

        var ac = await GetActivationCodeAsync(examModuleId);

        // With numeric values, exam type Ege, region 7, station 12 and auditorium 34 give a name
        // starting ActivationCode_GIA11_07_0012_0034_, followed by the exam date as yyyyMMdd and
        // .pdf.
        var fileName = "ActivationCode_" +
                       $"GIA{add:00}_" +
                       $"{station.RegionCode:00}_" +
                       $"{station.StationCode:0000}_" +
                       $"{auditorium.Code:0000}_" +
                       $"{examModule.ExamDate:yyyyMMdd}" +
                       ".pdf";

        const int fontSize = 16;

        // Only speaking and computer modules get a module label; other module types leave that
        // bold run empty.
        var moduleName = examModule.ModuleType switch
        {
            ModuleType.Speaking => "устная часть экзамена по иностранным языкам",
            ModuleType.Computer => "КЕГЭ",
            _ => string.Empty
        };

        // Each AddText call adds one line of text runs at size 16. The module label, auditorium
        // number and code sit in their own runs so that only they are bold.
        var data = _pdfBuilder.Create()
            .AddText(new List<IPdfText>
                { new() { IsBold = false, Text = "Код активации экзамена:" } }, fontSize)
            .AddText(new List<IPdfText>
            {
                new() { IsBold = false, Text = $"дата: {examModule.ExamDate:dd.MM.yyyy}, " },
                new() { IsBold = true, Text = moduleName }
            }, fontSize)
            .AddText(new List<IPdfText>
                {
                    new() { IsBold = false, Text = "Данный код необходимо передать ответственному организатору в" }
                },
                fontSize)
            .AddText(new List<IPdfText>
            {
                new() { IsBold = false, Text = "АУДИТОРИЮ НОМЕР: " },
                new() { IsBold = true, Text = $"{auditorium.Code:0000}" }
            }, fontSize)
            .AddText(new List<IPdfText>
            {
                new() { IsBold = false, Text = "КОД АКТИВАЦИИ ЭКЗАМЕНА: " },
                new() { IsBold = true, Text = ac.Code ?? "" }
            }, fontSize)
            .ToByteArray();

        return new File { Name = fileName, Data = data};
    }
    
    public async Task ValidateActivationCodeAsync(int examModuleId, string activationCode)
    {
        var expected = await GetActivationCodeAsync(examModuleId);

        // string.Equals here does an ordinal, case-sensitive comparison of the typed code against
        // the derived one.
        if (!string.Equals(activationCode, expected.Code))
        {
            throw new InvalidOperationException("Неверный код активации.");
        }
    }

    /// <summary>
    /// Activation code sheets print as one monochrome, normal-quality, portrait copy, two-sided
    /// along the short edge.
    /// </summary>
    private PrintingOptionsDto GetPrinterOptions()
    {
        return new PrintingOptionsDto
        {
            Color = ColorType.Monochrome,
            Quality = QualityType.Normal,
            Sides = SidesType.TwoSidedShortEdge,
            NumberOfCopies = 1,
            Orientation = OrientationType.Portrait
        };
    }
}
