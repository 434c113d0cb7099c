/*
 * Manages test scanning for an exam module: the scanning done in the module's test auditorium,
 * identified by AuditoriumCodes.Test. State is kept in TestScanning rows keyed by scan auditorium
 * exam. SetTestScanState creates or updates a row, copying scanner details from the latest scan
 * session. ResetTestScan clears its completed flag. SaveScansAsync gathers station, exam module,
 * auditorium, scan and statistics data and passes them to an export package builder that writes
 * the package to a path. The remaining methods check for and copy test forms for a module's type.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Repository.Ef;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Scan.Domain.Shared.Contracts;
using Scan.Domain.Shared.Contracts.Export;
using Scan.Domain.Shared.Contracts.TestForms;
using Scan.Domain.Shared.Models.Export;
using Scan.Ef;
using Shared.Application.Contracts.Services;
using DomainModuleType = ExamManagement.Domain.Shared.Enums.ModuleType;
using IScanService = Scan.Domain.Shared.Contracts.IScanService;
using Scan.Domain.Shared.Enums;

namespace Scan.Application.Services;

internal class TestScanService : ITestScanService
{
    private readonly IAuditoriumService _auditoriumService;
    private readonly IRepository<ScanDbContext> _repository;
    private readonly IConfigurationService _configService;
    private readonly IExamModulesService _examModulesService;
    private readonly IExportTestPackageBuilder _exportTestPackageBuilder;
    private readonly ILogger<TestScanService> _logger;
    private readonly IMapper _mapper;
    private readonly IScanAuditoriumService _scanAuditoriumService;
    private readonly IScanService _scanService;
    private readonly IScanStatsService _scanStatsService;
    private readonly ISettingsService _settingsService;
    private readonly ITestFormsRepository _testFormsRepository;

    public TestScanService(
        IRepository<ScanDbContext> repository,
        IConfigurationService configService,
        ISettingsService settingsService,
        IExamModulesService examModulesService,
        IAuditoriumService auditoriumService,
        IScanAuditoriumService scanAuditoriumService,
        IScanService scanService,
        IScanStatsService scanStatsService,
        IExportTestPackageBuilder exportTestPackageBuilder,
        ITestFormsRepository testFormsRepository,
        IMapper mapper,
        ILogger<TestScanService> logger
        )
    {
        _repository = repository;
        _configService = configService;
        _settingsService = settingsService;
        _examModulesService = examModulesService;
        _auditoriumService = auditoriumService;
        _scanAuditoriumService = scanAuditoriumService;
        _scanService = scanService;
        _exportTestPackageBuilder = exportTestPackageBuilder;
        _testFormsRepository = testFormsRepository;

        _mapper = mapper;
        _logger = logger;
        _scanStatsService = scanStatsService;
    }

    /// <summary>
    /// Returns the test auditorium's scanning record for the module, or null when none exists yet.
    /// </summary>
    public async Task<TestScanningInfo> GetTestScanningInfoAsync(int examModuleId)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var ts = await _mapper.ProjectTo<TestScanningInfo>(ctx.TestScannings
                .Where(ts => ts.ScanAuditoriumExam.Auditorium.Code == (int)AuditoriumCodes.Test &&
                    ts.ScanAuditoriumExam.Auditorium.ExamModuleId == examModuleId))
                .FirstOrDefaultAsync();

            return ts;
        });
    }

    /// <summary>
    /// Any exception from gathering data or building the package is logged and rethrown as an
    /// InvalidOperationException with a fixed user message. Callers therefore get no detail beyond
    /// the log.
    /// </summary>
    public async Task SaveScansAsync(int examModuleId,
                                     int scanAuditoriumExamId,
                                     string path)
    {
        try
        {
            var station = await _settingsService.GetStationAsync();
            var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
            // ExamInfo is filled first from the station settings and then overlaid with exam
            // module fields. Properties mapped from both sources end up with the module's values,
            // and ExamType is then forced from configuration.
            var info = _mapper.Map<ExamInfo>(station);
            info = _mapper.Map(examModule, info);
            info.ExamType = _configService.ExamType;

            var scanAud = await _scanAuditoriumService.GetAsync(scanAuditoriumExamId);
            var scans = await _scanService.GetDomainScansAsync(scanAuditoriumExamId, false, false);
            var stats = await _scanStatsService.GetStatItemsAsync(scanAuditoriumExamId);

            var aud = _mapper.Map<Scan.Domain.Shared.Models.Export.Auditorium>(scanAud);
            // Scan statistics are mapped onto the same auditorium object, adding to the data taken
            // from the scan auditorium.
            aud = _mapper.Map(stats, aud);

            var fileName = string.Empty;
            if (examModule.ModuleType == ModuleType.Puzzle)
            {
                var auditorium = await _auditoriumService.GetSingleAuditoriumAsync(examModuleId,
                                                                                   false);
                // For Puzzle modules the name is the auditorium code padded to four digits. A code
                // of 7 gives "0007", and a missing auditorium gives "0000".
                fileName = $"{auditorium?.Code ?? 0:0000}";
            }
            else
            {
                fileName = "Штаб";
            }

            // The builder calls are chained and Build writes the package to path. The info,
            // auditorium, name and scans must be added before Build runs.
            _exportTestPackageBuilder.AddExamInfo(info)
                                     .AddAuditoriumInfo(aud)
                                     .AddAuditoriumName(fileName)
                                     .AddScans(scans)
                                     .Build(path);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "TestScanService.SaveScansAsync error");
            throw new InvalidOperationException("Некорректное сохранение файла, повторите действие.");
        }
    }

    public async Task<TestScanningInfo> SetTestScanState(int scanAuditoriumExamId, bool isCompleted)
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            // The newest session by start time supplies the scanner details. When there is no
            // session, the scanner fields become empty strings.
            var scanSession = await ctx.ScanSessions
                .Where(ss => ss.AuditoriumExamId == scanAuditoriumExamId)
                .OrderByDescending(ss => ss.Start)
                .FirstOrDefaultAsync();

            var ts = await ctx.TestScannings.FirstOrDefaultAsync(i => i.ScanAuditoriumExamId == scanAuditoriumExamId);
            // When no row exists, a new one is created with the requested state. When a row
            // exists, the scanner details are refreshed only if the completed flag actually
            // changes, so repeated calls with the same state leave it untouched.
            if (ts is null)
            {
                ts = new()
                {
                    ScanAuditoriumExamId = scanAuditoriumExamId,
                    ScannerName = scanSession?.ScannerName ?? string.Empty,
                    ScannerVendor = scanSession?.ScannerVendor ?? string.Empty,
                    ScannerModel = scanSession?.ScannerModel ?? string.Empty,
                    Completed = isCompleted,
                };
                await ctx.TestScannings.AddAsync(ts);
            }
            else if (ts.Completed != isCompleted)
            {
                ts.ScannerName = scanSession?.ScannerName ?? string.Empty;
                ts.ScannerVendor = scanSession?.ScannerVendor ?? string.Empty;
                ts.ScannerModel = scanSession?.ScannerModel ?? string.Empty;
                ts.Completed = isCompleted;
            }
            // SaveChangesAsync runs in every branch. When nothing changed it writes nothing, and
            // the current row is still returned.
            await ctx.SaveChangesAsync();
            return _mapper.Map<TestScanningInfo>(ts);
        });
    }

    public async Task ResetTestScan(int examModuleId)
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            var ts = await ctx.TestScannings
                .Where(ts => ts.ScanAuditoriumExam.Auditorium.Code == (int)AuditoriumCodes.Test &&
                    ts.ScanAuditoriumExam.Auditorium.ExamModuleId == examModuleId)
                .FirstOrDefaultAsync();
            // Nothing happens if the module has no test scanning row or the row is already not
            // completed. Only the Completed flag is cleared; scanner details are kept.
            if ((ts is not null) && ts.Completed)
            {
                ts.Completed = false;
                await ctx.SaveChangesAsync();
            }
        });
    }

    public async Task<bool> HasTestFormsAsync(int examModuleId)
    {
        var module = await _examModulesService.GetExamModuleAsync(examModuleId);
        // The module type from the exam management contracts is mapped to the domain enum the test
        // forms repository expects.
        var moduleType = _mapper.Map<DomainModuleType>(module.ModuleType);
        return _testFormsRepository.HasTestForms(moduleType);
    }

    public async Task<Scan.Application.Contracts.Models.FileInfo> CopyTestFormsAsync()
    {
        // The test forms are copied into a fixed folder under the user's Documents, and that
        // folder path is returned to the caller.
        var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Тестовые формы");
        await _testFormsRepository.CopyToAsync(dir);
        return new() { Path = dir, };
    }
}
