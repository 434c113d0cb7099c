/*
 * Reserves unused blank numbers from the loaded key, saves them as a print request, renders one
 * PDF page per number and sends the merged document to the configured printer.
 * CreatePrintRequestAsync does the reservation, the private GeneratePdfAsync builds the pages, and
 * PrintAsync chains reservation, the register update, PDF generation and printing. A request stays
 * open until ConfirmPrintRequestAsync sets its ConfirmDate, and while any request for the key is
 * open, no new numbers can be reserved from that key. The public GeneratePdfAsync reserves numbers
 * the same way but neither updates the register nor prints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PrintDbo.Application.Contracts.Enums;
using PrintDbo.Application.Contracts.Models;
using PrintDbo.Application.Contracts.Services;
using PrintDbo.Ef;
using PrintDbo.Domain.Shared.Services;
using Repository.Ef;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Application.Contracts.Enums;
using Kim.Common.Infrastructure.Enums.Common;
using Kim.Extension;
using Shared.Application.Contracts.Services;
using Microsoft.Extensions.Logging;
using Microsoft.EntityFrameworkCore; 
using Shared.Application.Services;
using Print.Application.Contracts.Services;
using Print.Domain.Shared.Enums;
using AutoMapper;
using PrintDbo.Domain.Shared.Models;
using Scheduler.Core.Entities;
using Scheduler.Core.Enums;
using Scheduler.Core.Async;
using ExamManagement.Application.Contracts.Models;
using Microsoft.Extensions.Options;
using Shared.Application.Contracts.Models;
using Print.Application.Contracts.Models;

namespace PrintDbo.Application.Services;
/// <summary>
/// Сервис печати
/// </summary>
internal class PrintService : IPrintService
{
    private readonly CupsSettingsService _cupsSettingsService;
    /// <summary>
    /// A single builder instance serves every page; each loop iteration in GeneratePdfAsync adds
    /// number, station info, exam type and template again before calling Build.
    /// </summary>
    private readonly IBlankPackageBuilder _blankPackageBuilder;
    private readonly IComputerInfoService _computerInfoService;
    private readonly IEquipmentService _equipmentService;
    private readonly ILogger<PrintService> _logger;
    private readonly IMapper _mapper;
    private readonly IPrintingService _printingService;
    private readonly IRepository<PrintDboContext> _repository;
    private readonly IOptions<ApplicationOptions> _options;
    private readonly IPrintRegisterService _printRegisterService;
    private readonly ISettingsService _settingService;
    private readonly ISubjectSource _subjectSource;
    private readonly IBlankTemplateSource _templateSource;

    public PrintService(
        IOptions<ApplicationOptions> options,
        IPrintRegisterService printRegisterService,
        ISettingsService settingService,
        IComputerInfoService computerInfoService,
        IBlankTemplateSource templateSource,
        IBlankPackageBuilder blankPackageBuilder,
        ISubjectSource subjectSource,
        IPrintingService printingService,
        IEquipmentService equipmentService,
        IRepository<PrintDboContext> repository,
        CupsSettingsService cupsSettingsService,
        IMapper mapper,
        ILogger<PrintService> logger)
    {
        _options = options;
        _printRegisterService = printRegisterService;
        _settingService = settingService;
        _computerInfoService = computerInfoService;
        _templateSource = templateSource;
        _blankPackageBuilder = blankPackageBuilder;
        _subjectSource = subjectSource;
        _printingService = printingService;
        _equipmentService = equipmentService;
        _repository = repository;
        _cupsSettingsService = cupsSettingsService;
        _mapper = mapper;
        _logger = logger;
    }

    /// <inheritdoc />
    public async Task<Dbo2PrintRequest> PrintAsync(PrintRequest printRequest)
    {
         // The printer is looked up first, so a missing printer throws before any numbers are
         // reserved.
         var equipment = await _equipmentService.GetEquipmentAsync(EquipmentType.Printer);
         if (equipment == null) 
            throw new InvalidOperationException("Принтер не настроен.");
         // IsChina selects BlankKind.China and anything else selects Default; this kind filters
         // the reserved numbers and picks the template.
         var blankKind = printRequest.IsChina ? BlankKind.China : BlankKind.Default;
         Dbo2PrintRequest dbo2PrintRequest = await CreatePrintRequestAsync(printRequest.Count, blankKind);
         // The register is updated right after reservation and before the PDF is built, so a later
         // failure leaves the numbers registered and the request open (Waiting, no ConfirmDate).
         await _printRegisterService.SetDbo2Number(new()
         { 
            Numbers = dbo2PrintRequest.Numbers, 
            IsStandardWaveType = dbo2PrintRequest.IsStandardWaveType,
            Options = _options?.Value
         });
         // The approbation flag is the inverse of IsStandardWaveType, so a standard-wave key gives
         // false.
         var pdf = await GeneratePdfAsync(blankKind, dbo2PrintRequest.Numbers, !dbo2PrintRequest.IsStandardWaveType);
         var options = new PrintingOptionsDto(){
            Color = ColorType.Auto, Quality = QualityType.High, Sides = SidesType.OneSided,
            NumberOfCopies = 1, Orientation = OrientationType.Portrait
         };
         // CUPS settings are checked only after the numbers are reserved and the PDF is built.
         await _cupsSettingsService.CheckCupsSettingsAsync();
         try
         {
            // One copy is sent, one-sided and portrait at high quality, with the fixed job name
            // "Test Dbo2".
            _printingService.Print(
                _mapper.Map<PrinterDto>(equipment),
                options, "Test Dbo2", pdf);
            return dbo2PrintRequest ;
         }
         catch (Exception ex)
         {
            // The error is logged and rethrown unchanged, and the saved request stays open until
            // it is confirmed.
            _logger.LogError(ex, "Ошибка при печати ДБО2");
            throw;
         }
    }

    /// <inheritdoc />
    public async Task<Dbo2PrintRequest> ConfirmPrintRequestAsync(int id, PrintStatus status)
    {
        // Numbers are included so they can be listed in the log message below.
        return await _repository.ExecuteAsync(async (ctx) => {
            var request = await ctx.Dbo2PrintRequests
                .Include(r => r.Numbers)
                .FirstOrDefaultAsync(r => r.Id == id);
            if (request == null)
            {
                _logger.LogError($"Dbo2PrintRequest not found by id {id}.");
                throw new InvalidOperationException($"Не найдено задание по Id {id}.");
            }
            // Only a Completed request is final; any other status can be overwritten by repeated
            // calls.
            if (request.Status == Domain.Shared.Enums.PrintStatus.Completed)
                throw new InvalidOperationException("Нельзя изменить статус задания.");
            var statusDb = _mapper.Map<Domain.Shared.Enums.PrintStatus>(status);
            request.Status = statusDb;
            // ConfirmDate is set whatever the new status is, and this is what lifts the key's
            // block on new reservations in CreatePrintRequestAsync.
            request.ConfirmDate = DateTime.Now;
            await ctx.SaveChangesAsync();
            var numbersString = string.Join(
                ',', 
                request.Numbers.Select(n=>n.Number));
            _logger.LogInformation("Номера ДБО2 $" + numbersString 
                + " помечены как " + status.GetDescription(", "));
            return _mapper.Map<Dbo2PrintRequest>(request);
        });
    }

    /// <inheritdoc />
    public async Task<List<Dbo2PrintRequest>> GetPrintRequestsAsync()
    {
        // All requests are returned, newest CreateDate first, each with its key and numbers
        // loaded.
        return await _repository.ExecuteAsync(async (ctx) => {
            var requests = await ctx.Dbo2PrintRequests
                .Include(r => r.Key)
                .Include(r => r.Numbers)
                .OrderByDescending(r => r.CreateDate)
                .ToListAsync();
            return _mapper.Map<List<Dbo2PrintRequest>>(requests);
        });
    }

    /// <inheritdoc />
    public async Task<byte[]> GeneratePdfAsync(PrintRequest printRequest)
    {
        // Like PrintAsync this creates an open request, so further reservations on the key are
        // blocked until it is confirmed, even though nothing is printed here.
        var blankKind = printRequest.IsChina ? BlankKind.China : BlankKind.Default;
        Dbo2PrintRequest dbo2PrintRequest = await CreatePrintRequestAsync(printRequest.Count, blankKind);
        return await GeneratePdfAsync(blankKind, dbo2PrintRequest.Numbers, !dbo2PrintRequest.IsStandardWaveType);
    }
    
    private async Task<byte[]> GeneratePdfAsync(
        BlankKind blankKind,
        List<string> numbers,
        bool isApprobation)
    {
        // Station data and the computer hash are read once and shared by every page.
        var station = await _settingService.GetStationAsync();
        string hash = await _computerInfoService.GetComputerUniqueHashAsync();
        var stationInfo = _mapper.Map<StationInfo>(station);
        stationInfo.ComputerUniqueHash = hash;
        var subjects = await _subjectSource.GetSubjectsAsync();
        // China blanks get the subject with code 14; First throws if the source has no such
        // subject.
        Subject? subject = blankKind == BlankKind.China 
            ? subjects.First(s => s.SubjectCode == 14) 
            : null;
        var pages = new List<byte[]>();
        foreach (var number in numbers)
        {
            // The template is fetched for each number; a null template throws even after earlier
            // pages were built.
            var template = await _templateSource.GetTemplateAsync(blankKind, isApprobation);
            if (template == null) 
                throw new InvalidOperationException("Не удалось загрузить шаблон для ДБО№2 (" 
                    + blankKind.GetDescription(", ") + ").");
            _blankPackageBuilder
                .AddNumber(number)
                .AddStationInfo(stationInfo)
                .AddExamType(ExamType.Dbo2)
                .AddTemplate(template);
            if (subject != null)
                _blankPackageBuilder.AddSubject(subject);
            var oneDbo2 = _blankPackageBuilder.Build();
            pages.Add(oneDbo2);
        }
        // Pages are merged in the order of the numbers list.
        return _blankPackageBuilder.MergePdf(pages);
    }
    
    private async Task<Dbo2PrintRequest> CreatePrintRequestAsync(int count, 
        BlankKind blankKind)
    {
        return await _repository.ExecuteAsync(async (ctx) => {
            // Takes the first non-deleted key with its numbers; no ordering is applied if several
            // exist.
            var key = await ctx.Dbo2Keys
                .Include(k => k.Dbo2Numbers)
                .FirstOrDefaultAsync(k => !k.IsDeleted);
            if (key == null)
                throw new InvalidOperationException(
                    "Необходимо загрузить ключ для ДБО №2");
            // Numbers already present in the print register are excluded in the selection below.
            var previosnumbers = await _printRegisterService.ReadDbo2NumberList(
                new PrintRegisterArgument()
                {
                    IsStandardWaveType = key.IsStandardWaveType,
                    Options = _options?.Value
                });
            // Collects every number of this blank kind already attached to any print request,
            // across all keys.
            var availableNumbers = await ctx.Dbo2PrintRequests
                .SelectMany(r => r.Numbers)
                .Select(n => new {n.BlankKind, n.Number, n.Id})
                .Where(x => x.BlankKind == blankKind)
                .OrderBy(x => x.Id)
                .ToListAsync();
            // Any request on this key without a ConfirmDate blocks a new reservation.
            if (await ctx.Dbo2PrintRequests.AnyAsync(r => 
                r.Dbo2KeyId == key.Id
                && !r.ConfirmDate.HasValue))
                throw new InvalidOperationException(
                    "Необходимо подтвердить все ранее отправленные на печать ДБО №2");
            // A left anti-join keeps key numbers that have no match in availableNumbers on
            // (BlankKind, Number), have no PrintRequestId, have the requested kind and are not in
            // the register, then takes the first count of them in the key's order. Example: five
            // China numbers, two already used by requests and one in the register leave two, so
            // count 2 succeeds and count 3 throws below.
            var numbers = key.Dbo2Numbers
                .GroupJoin(availableNumbers, 
                    n => new {n.BlankKind, n.Number}, 
                    p => new {p.BlankKind, p.Number}, 
                    (n, lj) => new {n, lj})
                .SelectMany(d => d.lj.DefaultIfEmpty(), (d, i) => new{d, i})
                .Where(d => d.i == null)
                .Where(d => !d.d.n.PrintRequestId.HasValue)
                .Where(d => d.d.n.BlankKind == blankKind)
                .Where(d => !previosnumbers.Contains(d.d.n.Number))
                .Select(d => d.d.n)
                .Take(count)
                .ToList();
            // With a count of zero nothing is taken and the check passes, so a request with no
            // numbers is saved.
            if (numbers.Count < count)
                throw new InvalidOperationException(
                    "В загруженном ключе для ДБО №2 недостаточно номеров ДБО №2 для печати");
            // The first save assigns item.Id, and the second writes that id into each number's
            // PrintRequestId; the transaction commits both together, and if it is disposed without
            // the commit, EF Core rolls it back.
            await using (var transaction = await ctx.Database.BeginTransactionAsync())
            {
                var item = new Domain.Shared.Entities.Dbo2PrintRequest()
                {
                    Dbo2KeyId = key.Id,
                    BlankKind = blankKind,
                    Status = Domain.Shared.Enums.PrintStatus.Waiting,
                    CreateDate = DateTime.Now,
                    Numbers = numbers
                };
                await ctx.AddAsync(item);
                await ctx.SaveChangesAsync();
                foreach (var number in numbers)
                    number.PrintRequestId = item.Id;
                await ctx.SaveChangesAsync();
                await transaction.CommitAsync();
                // The already loaded key is attached after the commit so the mapped result carries
                // it without another query.
                item.Key = key;
                var result = _mapper.Map<Dbo2PrintRequest>(item);
                return result;
            }
        });
    }
}
