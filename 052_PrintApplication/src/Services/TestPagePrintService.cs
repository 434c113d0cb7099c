/*
 * Builds and sends a test blank to a printer, and stores or reads the configured printer as
 * equipment. The blank comes from a template and is stamped with the printer name and a print
 * time. It is then built with exam data and a fixed test barcode. When the caller gives no exam
 * data, station settings and the computer hash fill it in. PrintTestPageAsync passes the built
 * bytes to the printing service with fixed one-copy monochrome duplex options. SavePrinterAsync
 * and GetPrinterAsync go through the equipment service, relying on the mapping profile for
 * conversion.
 */
using Print.Application.Contracts.Models;
using Print.Application.Contracts.Services;
using Print.Domain.Shared.Extensions;
using Print.Domain.Shared.Services;
using Microsoft.Extensions.Logging;
using Print.Application.Contracts;
using Print.Domain.Shared.Enums;
using Print.Domain.Shared.Models;
using ExamInfo = Print.Domain.Shared.Models.ExamInfo;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Application.Contracts;
using System.Text.Json;
using Shared.Domain.Extensions;
using Shared.Application.Contracts.Services;
using ExamManagement.Application.Contracts.Models;
using AutoMapper;
using ExamManagement.Application.Contracts.Enums;

namespace Print.Application.Services
{
    internal class TestPagePrintService : ITestPagePrintService
    {
        /// <summary>
        /// Fixed barcode placed on every test blank as its Barcode.
        /// </summary>
        private const string RangePageEanCode = "2600012345670";
        private readonly IConfigurationService _configService;
        private readonly IComputerInfoService _computerInfoService;
        private readonly IBlankTestBuilder _blankTestBuilder;
        private readonly IPrintingService _printingService;
        private readonly ISettingsService _settingsService;
        private readonly IEquipmentService _equipmentService;
        private readonly IMapper _mapper;
        private readonly ILogger<TestPagePrintService> _logger;
        private readonly ICheckRangePageSource _templateSource;

        public TestPagePrintService(IConfigurationService configService, IComputerInfoService computerInfoService, ICheckRangePageSource templateSource, IBlankTestBuilder blankTestBuilder, IPrintingService printingService, ISettingsService settingsService, IEquipmentService equipmentService, IMapper mapper, ILogger<TestPagePrintService> logger)
        {
            _templateSource = templateSource;
            _blankTestBuilder = blankTestBuilder;
            _printingService = printingService;
            _configService = configService;
            _computerInfoService = computerInfoService;
            _settingsService = settingsService;
            _equipmentService = equipmentService;
            _mapper = mapper;
            _logger = logger;
        }

        /// <summary>
        /// Sends one test blank stamped with the current time. Options are fixed: monochrome, one
        /// copy, automatic orientation, normal quality, two-sided on the long edge.
        /// </summary>
        public async Task PrintTestPageAsync(PrinterDto printSettings, string? hostUrlParam = null, string? hostErrorPathParam = null)
        {
            var options = new PrintingOptionsDto
            {
                Color = ColorType.Monochrome,
                NumberOfCopies = 1,
                Orientation = OrientationType.Auto,
                Quality = QualityType.Normal,
                Sides = SidesType.TwoSidedLongEdge
            };
            _logger.LogInformation($"Отправка на печать.\nPrinter: {printSettings.ToJson()}\noptions: {JsonSerializer.Serialize(options)},\nhostUrlParam: {hostUrlParam},\nhostErrorPathParam{hostErrorPathParam}");
            // The blank is built and awaited first. Print itself returns nothing, so this method
            // finishes once the job has been handed over.
            _printingService.Print(printSettings, options, "PrintTestPage", await GetTestBlank(printSettings.Name, null, DateTime.Now), hostUrlParam, hostErrorPathParam);
        }

        public async Task<byte[]> GetTestBlank(string printerName, ExamInfo? examInfo = null, DateTime? printed = null)
        {
            // Without a time the stamp is 1 January of the current year at 10:00:00. This keeps
            // the text stable for previews, unlike PrintTestPageAsync, which passes DateTime.Now.
            printed ??= new DateTime(DateTime.Now.Year, 1, 1, 10, 0, 0);
            var template = await _templateSource.GetTemplateAsync();
            // Coordinates place the printer name and the dd.MM.yyyy HH:mm:ss time at fixed
            // template positions. A null printer name prints as empty text.
            var blankBody = _blankTestBuilder.Load(template)
                      .AddText(printerName ?? "", 218f, 754f)
                      .AddText($"{printed:dd.MM.yyyy HH:mm:ss}", 307f, 683f);
            // The fallback exam data is only fetched when the caller passed none.
            var kimInfo = (examInfo ??= await GetTestExamInfo());
            return blankBody.Build(kimInfo, GetTestKimBlank());
        }

        private async Task<ExamInfo> GetTestExamInfo()
        {
            var station = await _settingsService.GetStationAsync();
            string hash;
            try
            {
                hash = await _computerInfoService.GetComputerUniqueHashAsync();
            }
            catch (Exception e)
            {
                // The hash failure is rethrown as InvalidOperationException carrying only the
                // original message.
                throw new InvalidOperationException(e.Message);
            }
            // Test exam data uses the station's region, station and computer numbers, an empty
            // subject, auditorium 0 and the configured exam type.
            return new ExamInfo
            {
                ComputerUniqueHash = hash,
                RegionCode = station.RegionCode,
                StationCode = station.StationCode,
                Subject = new(),
                ComputerNumber = station.ComputerNumber,
                IsReserve = false,
                ExamType = _configService.ExamType,
                AuditoriumCode = 0,
            };
        }

        /// <summary>
        /// The linked barcode is thirteen '0' characters.
        /// </summary>
        private KimBlank GetTestKimBlank() => new()
        {
            Barcode = RangePageEanCode,
            LinkedBarcode = new('0', 13),
        };

        public async Task SavePrinterAsync(PrinterDto printer)
        {
            // The profile map forces EquipmentType.Printer, which is the type GetPrinterAsync
            // later asks for.
            var equipment = _mapper.Map<Equipment>(printer);
            await _equipmentService.SaveEquipmentAsync(equipment);
        }

        public async Task<Printer> GetPrinterAsync()
        {
            var equipment = await _equipmentService.GetEquipmentAsync(EquipmentType.Printer);
            return _mapper.Map<Printer>(equipment);
        }
    }
}
