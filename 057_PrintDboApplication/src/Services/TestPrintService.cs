/*
 * Produces and prints a test Dbo2 blank. PrintAsync first requires a configured printer, then gets
 * the PDF from GeneratePdfAsync. It sends one monochrome, draft, portrait, two-sided copy to that
 * printer under the job name "Test Dbo2". GeneratePdfAsync picks the China or international test
 * blank kind and loads its template. It fills the injected blank package builder with the exam
 * type, a fixed number for the kind, station info carrying the computer hash and, for China only,
 * a subject, then builds and merges the PDF.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using Kim.Common.Infrastructure.Enums.Common;
using Kim.Extension;
using Microsoft.Extensions.Logging;
using PrintDbo.Application.Contracts.Models;
using PrintDbo.Application.Contracts.Services;
using PrintDbo.Domain.Shared.Models;
using PrintDbo.Domain.Shared.Services;
using Print.Application.Contracts.Models;
using Print.Application.Contracts.Services;
using Print.Domain.Shared.Enums;
using Scheduler.Core.Async;
using Scheduler.Core.Enums;
using Shared.Application.Contracts.Services;

namespace PrintDbo.Application.Services;

internal class TestPrintService : ITestPrintService
{
  private readonly IBlankPackageBuilder _blankPackageBuilder;
  private readonly IComputerInfoService _computerInfoService;
  private readonly IEquipmentService _equipmentService;
  private readonly ILogger<TestPrintService> _logger;
  private readonly IMapper _mapper;
  private readonly IPrintingService _printingService;
  private readonly ISettingsService _settingService;
  private readonly ISubjectSource _subjectSource;
  private readonly ITestBlankTemplateSource _templateSource;

  public TestPrintService(
    ISettingsService settingService,
    IComputerInfoService computerInfoService,
    ITestBlankTemplateSource templateSource,
    IBlankPackageBuilder blankPackageBuilder,
    ISubjectSource subjectSource,
    IPrintingService printingService,
    IEquipmentService equipmentService,
    IMapper mapper,
    ILogger<TestPrintService> logger
  )
  {
    _settingService = settingService;
    _computerInfoService = computerInfoService;
    _templateSource = templateSource;
    _blankPackageBuilder = blankPackageBuilder;
    _subjectSource = subjectSource;
    _printingService = printingService;
    _equipmentService = equipmentService;
    _mapper = mapper;
    _logger = logger;
  }

  public async Task PrintAsync(PrintRequest printRequest)
  {
    // The printer check comes before PDF generation, so a missing printer fails without loading
    // templates or querying station data.
    var equipment = await _equipmentService.GetEquipmentAsync(EquipmentType.Printer);
    if (equipment is null)
      throw new InvalidOperationException("Принтер не настроен.");

    var pdfContent = await GeneratePdfAsync(printRequest);

    var options = new PrintingOptionsDto
    {
      Color = ColorType.Monochrome,
      Quality = QualityType.Draft,
      Orientation = OrientationType.Portrait,
      Sides = SidesType.TwoSidedLongEdge,
      NumberOfCopies = 1
    };
    // The equipment record becomes a printer DTO through the injected mapper. Print is called
    // synchronously, so PrintAsync completes once Print returns.
    var inputPrinter = _mapper.Map<PrinterDto>(equipment);
    _printingService.Print(inputPrinter, options, "Test Dbo2", pdfContent);
  }

  public async Task<byte[]?> GeneratePdfAsync(PrintRequest printRequest)
  {
    var blankKind = printRequest.IsChina ? BlankKind.Test_China : BlankKind.Test_International;
    var blankTemplate = await _templateSource.GetTemplateAsync(blankKind);
    if (blankTemplate is null)
      throw new InvalidOperationException("Не удалось загрузить шаблон для ДБО№2 (" +
                                          blankKind.GetDescription(", ") + ").");

    // Each kind gets one fixed blank number, so every test blank of that kind carries the same
    // number.
    var blankNumber = blankKind == BlankKind.Test_China ? "2500014000006" : "2500000000003";
    var station = await _settingService.GetStationAsync();
    var cuHash = await _computerInfoService.GetComputerUniqueHashAsync();
    var stationInfo = _mapper.Map<StationInfo>(station);
    var subjects = await _subjectSource.GetSubjectsAsync();
    // First throws InvalidOperationException if no subject has code 14 when the China blank is
    // generated. The international blank gets no subject.
    var subject = blankKind == BlankKind.Test_China ? subjects.First(s => s.SubjectCode == 14) : null;
    stationInfo.ComputerUniqueHash = cuHash;

    // AddTemplate returns the builder, so the calls chain. The subject is added separately because
    // it is only set for the China blank.
    _blankPackageBuilder.AddTemplate(blankTemplate)
      .AddExamType(ExamType.Exam)
      .AddNumber(blankNumber)
      .AddStationInfo(stationInfo);
    if (subject != null) _blankPackageBuilder.AddSubject(subject);

    var blankContent = _blankPackageBuilder.Build();
    // The single built blank goes to MergePdf as a one-element array, and its result is returned
    // as the PDF bytes.
    return _blankPackageBuilder.MergePdf(new[] { blankContent });
  }
}
