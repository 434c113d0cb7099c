/*
 * Runs the printing of KIMs for an exam module and keeps count of them. LoadInternetPackageAsync
 * reads the module's internet package into the KIM reader's memory, using a system identity that
 * must already be cached under "systemIdentity_{examModuleId}". PrintKimAsync then takes the next
 * unused number from the symmetric key's KIM list, builds a PDF and records the number in the
 * print register. It adds an Active queue item to the module's active print request and sends the
 * PDF to the printer. The confirm and change methods later set each item's status and close the
 * request once it is complete. GetKimStatsAsync derives its counts from the same key list,
 * register and requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using FullPackage.Domain.Shared.Services;
using Kim.Crypto.Interfaces.Exceptions;
using Kim.Entities.Packages;
using Kim.Extension;
using Kim.ValidationMessage;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Print.Application.Contracts.Enums;
using Print.Application.Contracts.Models;
using Print.Application.Contracts.Services;
using Print.Domain.Shared.Enums;
using PrintKimStatus = Print.Application.Contracts.Enums.PrintKimStatus;
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Services;
using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;
using Shared.Application.Services;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using Scheduler.Core.Async;
using Scheduler.Core.Entities;
using SymmetricKeys.Application.Contracts.Services;

namespace Print.Application.Services;

internal class PrintKimService : IPrintKimService
{
    private readonly IAuditoriumService _auditoriumService;
    private readonly IComputerInfoService _computerInfoService;
    private readonly IConfigurationService _configService;
    private readonly CupsSettingsService _cupsSettingsService;
    private readonly IEquipmentService _equipmentService;
    private readonly IExamModulesService _examModulesService;
    private readonly IFullPackageService _fullPackageService;
    private readonly IInternetPackageService _internetPackageService;
    private readonly IKimBuilder _kimBuilder;
    private readonly IKimReader _kimReader;
    private readonly ILogger<PrintKimService> _logger;
    private readonly IMapper _mapper;
    private readonly IMemoryCache _memoryCache;
    private readonly IOptions<ApplicationOptions> _options;
    private readonly IPrintingService _printingService;
    private readonly IPrintQueueService _printQueueService;
    private readonly IPrintRegisterService _printRegisterService;
    private readonly ISettingsService _settingsService;
    private readonly ISubjectSource _subjectSource;
    private readonly ISymmetricKeyService _symmetricKeyService;

    public PrintKimService(CupsSettingsService cupsSettingsService,
        IPrintRegisterService printRegisterService, IOptions<ApplicationOptions> options,
        ISymmetricKeyService symmetricKeyService, IInternetPackageService internetPackageService,
        IFullPackageService fullPackageService, ISettingsService settingsService,
        IExamModulesService examModulesService, IAuditoriumService auditoriumService, ISubjectSource subjectSource,
        IPrintQueueService printQueueService, IComputerInfoService computerInfoService,
        IConfigurationService configService, IKimReader kimReader, IKimBuilder kimBuilder,
        IPrintingService printingService, IEquipmentService equipmentService, IMemoryCache memoryCache,
        IMapper mapper, ILogger<PrintKimService> logger)
    {
        _cupsSettingsService = cupsSettingsService;
        _printRegisterService = printRegisterService;
        _options = options;
        _symmetricKeyService = symmetricKeyService;
        _internetPackageService = internetPackageService;
        _fullPackageService = fullPackageService;
        _settingsService = settingsService;
        _examModulesService = examModulesService;
        _auditoriumService = auditoriumService;
        _subjectSource = subjectSource;
        _printQueueService = printQueueService;
        _computerInfoService = computerInfoService;
        _configService = configService;
        _kimReader = kimReader;
        _kimBuilder = kimBuilder;
        _printingService = printingService;
        _equipmentService = equipmentService;
        _memoryCache = memoryCache;
        _mapper = mapper;
        _logger = logger;
    }

    /// <summary>
    /// Combines three sources: the module's symmetric key with its KIM number list, the print
    /// register's list of earlier numbers, and the module's print requests with their used KIMs.
    /// With no symmetric key, KimsCount, AssignedParticipantCount and AllowedForPrintCount are null
    /// and AllowForDopPrint is 0.
    /// </summary>
    public async Task<PrintKimStats> GetKimStatsAsync(int examModuleId)
    {
        var symmetricKey = await _symmetricKeyService.GetSymmetricKeyAsync(examModuleId);
        List<string>? kimNumbers = null;
        if (symmetricKey != null)
        {
            kimNumbers = await _symmetricKeyService.GetKimNumbersAsync(symmetricKey.Id);
        }

        var previousNumbers = await _printRegisterService.ReadKimNumberList(new PrintRegisterArgument
        {
            Options = _options.Value
        });

        var requests = await _printQueueService.GetPrintKimRequestsAsync(examModuleId);
        var mainRequest = requests.FirstOrDefault(r => r.IsMain);
        // mainRequest is the first request flagged IsMain; with none, the main-only counts below
        // fall back to 0. dopRequests flattens the items of every other request.
        var dopRequests = requests.Where(r => !r.IsMain).SelectMany(r => r.UsedKims).ToList();
        int used = requests.Sum(r => r.UsedKims.Count);

        // Drops register numbers that also appear in queue items, so such a number is counted once
        // through count or count1 and not again through the register.
        previousNumbers =
            previousNumbers.Except(requests.SelectMany(x => x.UsedKims).Select(x => x.KimNumber));

        var successfulPrintedCount = mainRequest?.UsedKims.Count(i => i.Status == PrintKimStatus.Printed) ?? 0;

        // Unsuccessful means any status other than Printed or Active, so items still awaiting
        // confirmation count as neither success nor failure.
        var unsuccessfulPrintCount =
            mainRequest?.UsedKims.Count(i => i.Status != PrintKimStatus.Printed && i.Status != PrintKimStatus.Active) ?? 0;

        var successfulAdditionalPrintedCount = dopRequests.Count(i => i.Status == PrintKimStatus.Printed);

        var unsuccessfulAdditionalPrintCount =
            dopRequests.Count(i => i.Status != PrintKimStatus.Printed && i.Status != PrintKimStatus.Active);

        int count = requests.SelectMany(r => r.UsedKims).Where(p => p.Status == PrintKimStatus.Printed).Count();
        int count1 = requests.SelectMany(r => r.UsedKims).Where(p => p.Status != PrintKimStatus.Printed && p.Status != PrintKimStatus.Active).Count();
        int participantCount = symmetricKey?.ParticipantCount ?? 0;
        // Participants minus printed items across all requests, never below zero. For example, 20
        // participants and 23 printed give 0. It is only computed when a number list exists.
        int allowForDopPrint = kimNumbers != null ? Math.Max(participantCount - count, 0) : 0;

        // AllowedForPrintCount is the count of key-list numbers not in the register-only list,
        // minus printed and failed items. For example, 30 numbers of which 2 are register-only,
        // with 10 printed and 3 failed, gives 30 - 2 - 13 = 15. Active items are not subtracted,
        // and Except also removes duplicates from the key list.
        var stats = new PrintKimStats()
        {
            UsedKimCount = used,
            AssignedParticipantCount = symmetricKey?.ParticipantCount,
            KimsCount = kimNumbers?.Count,
            AllowedForPrintCount = kimNumbers != null
                ? Math.Max(kimNumbers.Except(previousNumbers).Count() - (count + count1), 0)
                : null,
            TotalSuccessfulCount = count,
            TotalUnsuccessfulCount = count1,
            SuccessfulPrintedCount = successfulPrintedCount,
            UnsuccessfulPrintCount = unsuccessfulPrintCount,
            SuccessfulAdditionalPrintedCount = successfulAdditionalPrintedCount,
            UnsuccessfulAdditionalPrintCount = unsuccessfulAdditionalPrintCount,
            AllowForDopPrint = allowForDopPrint,
            Items = new List<PrintKimStatItem>
            {
                new()
                {
                    // The breakdown lists Printed and four failure statuses, each counted over the
                    // items of all requests. Active has no entry.
                    Status = PrintKimStatus.Printed,
                    Count = count
                },
                new()
                {
                    Status = PrintKimStatus.Conflict,
                    Count = requests.SelectMany(r => r.UsedKims).Count(p => p.Status == PrintKimStatus.Conflict)
                },
                new()
                {
                    Status = PrintKimStatus.ConflictCritial,
                    Count = requests.SelectMany(r => r.UsedKims).Count(p => p.Status == PrintKimStatus.ConflictCritial)
                },
                new()
                {
                    Status = PrintKimStatus.PrintInterruted,
                    Count = requests.SelectMany(r => r.UsedKims).Count(p => p.Status == PrintKimStatus.PrintInterruted)
                },
                new()
                {
                    Status = PrintKimStatus.ParsingError,
                    Count = requests.SelectMany(r => r.UsedKims).Count(p => p.Status == PrintKimStatus.ParsingError)
                }
            }
        };

        return stats;
    }

    public bool IsKimLoaded(int examModuleId)
    {
        return _kimReader.IsKimLoaded(examModuleId);
    }

    /// <summary>
    /// Does nothing if the reader already holds KIMs for this module. Any CryptoServiceException
    /// raised in the block is logged and replaced by a plain Exception carrying validation message
    /// 301. Other exceptions, including the InvalidOperationExceptions thrown here, propagate
    /// unchanged.
    /// </summary>
    public async Task LoadInternetPackageAsync(int examModuleId)
    {
        try
        {
            //Проверяем, не загружен ли уже этот интернет пакет
            if (_kimReader.IsKimLoaded(examModuleId))
            {
                return;
            }

            var internetPackage = await _internetPackageService.GetByExamModuleAsync(examModuleId);
            if (internetPackage == null)
            {
                throw new InvalidOperationException("Интернет-пакет не загружен");
            }

            _logger.LogDebug($"try to read ip: hash {internetPackage.PackageHash}");
            // The package is read by its stored hash as type Ip before the identity check. A
            // missing identity therefore fails only after this read.
            var kimPackages =
                await _fullPackageService.ReadFullPackageAsync(internetPackage.PackageHash, PackageType.Ip);

            // The identity is cached elsewhere under this key format. It is handed to the reader
            // together with the packages, and without it nothing is loaded.
            if (!_memoryCache.TryGetValue($"systemIdentity_{examModuleId}", out int systemIdentity))
            {
                throw new InvalidOperationException("Ключ доступа к ЭМ не активирован.");
            }


            _kimReader.LoadKimsToMemory(kimPackages, systemIdentity, examModuleId);
        }
        catch (CryptoServiceException e)
        {
            _logger.LogError(e.ToString());

            // The crypto exception itself is only logged; callers receive just the text of message
            // 301.
            throw new Exception(KimValidatorMessage.GetByCode(301).ToString());
        }
    }

    public void UnloadInternetPackage(int examModuleId)
    {
        _kimReader.ClearKimsFromMemory(examModuleId);
    }

    /// <summary>
    /// Sets the item's status, logs it, and closes the request if it is complete. The request is
    /// read only after that close attempt, so the returned request reflects any closing it caused.
    /// </summary>
    public async Task<PrintKimResult> ConfirmPrintKimAsync(ConfirmPrintKimInput input)
    {
        var kimPrint =
            await _printQueueService.SetPrintQueueItemStatusAsync(input.KimPrintId, input.Status);
        
        _logger.LogInformation($"КИМ {kimPrint.KimNumber}, экземпляр {kimPrint.Order} помечен как {kimPrint.Status.GetDescription()}");

        await _printQueueService.ClosePrintRequestIfCompletedAsync(kimPrint.PrintKimRequestId);

        var printKimRequest = await _printQueueService.GetPrintKimRequestAsync(kimPrint.PrintKimRequestId);

        return new PrintKimResult()
        {
            KimPrintItem = kimPrint,
            PrintKimRequest = printKimRequest
        };
    }

    /// <summary>
    /// Same status update and close attempt as ConfirmPrintKimAsync, but without logging and
    /// returning only the item.
    /// </summary>
    public async Task<KimPrintItem> ChangeKimPrintStatusAsync(ConfirmPrintKimInput input)
    {
        var kimPrint = await _printQueueService.SetPrintQueueItemStatusAsync(input.KimPrintId, input.Status);

        await _printQueueService.ClosePrintRequestIfCompletedAsync(kimPrint.PrintKimRequestId);
        
        return kimPrint;
    }

    /// <summary>
    /// Returns the queue service's result as is. PrintKimAsync and GenerateKimPdfAsync treat a null
    /// result as an error.
    /// </summary>
    public async Task<PrintKimRequest> GetActivePrintKimRequestAsync(int examModuleId)
    {
        var kimPrint =
            await _printQueueService.GetActivePrintRequestAsync(examModuleId);

        return kimPrint;
    }

    public async Task<PrintKimRequest> GetPrintKimRequestAsync(int printKimRequestId)
    {
        return await _printQueueService.GetPrintKimRequestAsync(printKimRequestId);
    }

    public async Task RemovePrintRequestsAsync(int examModuleId)
    {
        await _printQueueService.RemovePrintRequestsAsync(examModuleId);
    }

    public async Task<PrintKimRequest> CreatePrintKimRequestAsync(int examModuleId, int setsCount)
    {
        return await _printQueueService.CreatePrintKimRequestAsync(examModuleId, setsCount);
    }

    /// <summary>
    /// Prints one KIM copy. It refuses while earlier copies are unconfirmed and needs an active
    /// request and a free number. The number is written to the print register before the printer is
    /// looked up and before the queue item exists. Any later failure therefore still leaves that
    /// number used, and GetNexKimNumberAsync will skip it next time.
    /// </summary>
    public async Task<PrintKimResult> PrintKimAsync(int examModuleId, string hostBaseUrl, string errorApiPath)
    {
        if (await _printQueueService.HasInCompletedKimPrintsAsync(examModuleId))
        {
            throw new InvalidOperationException("Необходимо подтвердить все ранее отправленные на печать ИК");
        }

        var printRequest = await _printQueueService.GetActivePrintRequestAsync(examModuleId);
        if (printRequest == null)
        {
            throw new InvalidOperationException("Неизвестная ошибка");
        }

        var nextKimNumber = await GetNexKimNumberAsync(examModuleId);

        if (nextKimNumber == null)
        {
            throw new InvalidOperationException("Нет номеров КИМ для печати.");
        }

        // CUPS settings are checked before any PDF is built or any number is registered.
        await _cupsSettingsService.CheckCupsSettingsAsync();

        // The package is only used for the log line below, where a null package is tolerated by ?.
        var internetPackage = await _internetPackageService.GetByExamModuleAsync(examModuleId);

        var kimPdf = await GenerateKimPdfAsync(examModuleId, nextKimNumber);

        await _printRegisterService.SetKimNumber(new PrintRegisterArgument()
        {
            Numbers = new[] { nextKimNumber.KimNumber },
            Options = _options.Value
        });

        // The print job is identified in the log by the MD5 hash of the PDF bytes.
        _logger.LogInformation(
            $"КИМ {nextKimNumber.KimNumber} из интернет-пакета {internetPackage?.PackageHash}, задание {kimPdf.Pdf.GetMd5Hash()}");

        var printer = await GetPrinterAsync();
        if (printer == null)
        {
            throw new InvalidOperationException("Не удалось получить настройки принтера.");
        }

        // The item is stored as Active before Print is called, so a failed Print leaves an Active
        // item behind. Order comes from the number lookup, while KimNumber, blank and page data
        // come from the built PDF.
        var item = await _printQueueService.CreatePrintQueueItemAsync(new KimPrintItem
        {
            Order = nextKimNumber.Order,
            PrintKimRequestId = printRequest.Id,
            KimNumber = kimPdf.KimNumber,
            BrName = kimPdf.BrBlankType.GetDescription(),
            BrNumber = kimPdf.BrNumber,
            PageCount = kimPdf.PageCount,
            Status = PrintKimStatus.Active,
            PrinterName = printer.Name,
            PrintDate = DateTime.Now
        });
        try

        {
            // Print gets the host URL and error API path as passed in. Any exception is logged and
            // rethrown with throw, which keeps its stack trace.
            _printingService.Print(printer, GetPrintingOptions(),
                nextKimNumber.KimNumber, kimPdf.Pdf, hostBaseUrl, errorApiPath);
            _logger.LogInformation($"КИМ {item.KimNumber}, экземпляр {item.Order}" +
                                   $" отправлен на печать");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Ошибка при печати КИМ");
            throw;
        }

        // The request is read again after the new item was added, so the result includes it.
        var kimPrintRequest = await _printQueueService.GetPrintKimRequestAsync(printRequest.Id);

        return new PrintKimResult
        {
            PrintKimRequest = kimPrintRequest,
            KimPrintItem = item
        };
    }

    /// <summary>
    /// Has the same preconditions as PrintKimAsync but only builds the PDF. It registers no number
    /// and creates no queue item, so repeated calls pick the same number as long as nothing else
    /// changes.
    /// </summary>
    public async Task<KimPdf> GenerateKimPdfAsync(int examModuleId)
    {
        var printRequest = await _printQueueService.GetActivePrintRequestAsync(examModuleId);
        if (printRequest == null)
        {
            throw new InvalidOperationException("Неизвестная ошибка.");
        }

        var nextKimNumber = await GetNexKimNumberAsync(examModuleId);

        if (nextKimNumber == null)
        {
            throw new InvalidOperationException("Нет номеров КИМ для печати.");
        }

        return await GenerateKimPdfAsync(examModuleId, nextKimNumber);
    }

    public async Task<List<KimPrintItem>> GetPrintKimQueueAsync(int examModuleId)
    {
        return await _printQueueService.GetPrintQueueItemsAsync(examModuleId);
    }

    /// <summary>
    /// Builds ExamInfo from station settings, module, auditorium, subject list and computer hash. A
    /// null auditorium code becomes 0, and First throws if no subject matches the module's subject
    /// code. The KIM is then read from the reader's memory, so the internet package must have been
    /// loaded.
    /// </summary>
    private async Task<KimPdf> GenerateKimPdfAsync(int examModuleId, NextKimInfo nextKimNumber)
    {
        var station = await _settingsService.GetStationAsync();
        var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
        var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examModuleId);
        var subjects = await _subjectSource.GetSubjectsAsync();
        var subject = subjects.First(s => s.SubjectCode == examModule.SubjectCode);
        var hash = await _computerInfoService.GetComputerUniqueHashAsync();
        var examInfo = new ExamInfo
        {
            RegionCode = station.RegionCode,
            StationCode = station.StationCode,
            ComputerNumber = station.ComputerNumber,
            ComputerUniqueHash = hash,
            AuditoriumCode = auditorium.Code ?? 0,
            ExamDate = examModule.ExamDate,
            ExamType = _configService.ExamType,
            IsReserve = examModule.IsReserve,
            Subject = subject
        };

        var kimStructure = _kimReader.ReadKim(nextKimNumber.KimNumber, examModuleId, subject.BlankSetType);

        // Copies the copy position onto the structure before building, so the built PDF carries
        // the same order as the queue item.
        kimStructure.Order = nextKimNumber.Order;
        return _kimBuilder.Build(kimStructure, examInfo);
    }

    #region privates

    /// <summary>
    /// Fixed settings for every KIM job: colour, high quality, one-sided, one copy, portrait.
    /// </summary>
    private PrintingOptionsDto GetPrintingOptions()
    {
        return new PrintingOptionsDto
        {
            Color = ColorType.Color,
            Quality = QualityType.High,
            Sides = SidesType.OneSided,
            NumberOfCopies = 1,
            Orientation = OrientationType.Portrait
        };
    }

    /// <summary>
    /// Returns null when the module has no symmetric key, when its number list is null or empty, or
    /// when every number is used. Used numbers are those in any queue item of any request plus
    /// those in the print register. Order is the count of all queue items plus one, failed ones
    /// included. For example, key list [A, B, C], register [A] and items [B] give C with Order 2.
    /// </summary>
    private async Task<NextKimInfo?> GetNexKimNumberAsync(int examModuleId)
    {
        var symmetricKey = await _symmetricKeyService.GetSymmetricKeyAsync(examModuleId);
        if (symmetricKey == null)
        {
            return null;
        }

        var kimNumbers = await _symmetricKeyService.GetKimNumbersAsync(symmetricKey.Id);
        if (kimNumbers?.Any() == true)
        {
            var previosnumbers = await _printRegisterService.ReadKimNumberList(new PrintRegisterArgument
            {
                Options = _options.Value
            });
            var requests = await _printQueueService.GetPrintKimRequestsAsync(examModuleId);
            var allnumbers =
                requests.SelectMany(r => r.UsedKims.Select(k => k.KimNumber)).Union(previosnumbers);
            int position = requests.SelectMany(r => r.UsedKims.Select(k => k.KimNumber)).Count() + 1;
            // FirstOrDefault follows the key list's order, so numbers are handed out in list
            // order, skipping used ones.
            var unuseded = kimNumbers.Except(allnumbers).FirstOrDefault();
            if (!string.IsNullOrEmpty(unuseded))
            {
                return new NextKimInfo
                {
                    Order = position,
                    KimNumber = unuseded
                };
            }
        }

        return null;
    }

    /// <summary>
    /// Maps the stored printer equipment to a PrinterDto; PrintKimAsync throws if the result is
    /// null.
    /// </summary>
    private async Task<PrinterDto?> GetPrinterAsync()
    {
        var printerEquipment = await _equipmentService.GetEquipmentAsync(EquipmentType.Printer);
        var printer = _mapper.Map<PrinterDto>(printerEquipment);
        return printer;
    }

    #endregion
}
