/*
 * Exports the scans of several auditorium exams into packages that include the original scan
 * images. Shared exam information is assembled once from station settings, the exam module and the
 * configured exam type. Then, for each auditorium exam, auditorium data, statistics and scans are
 * gathered and merged, and the export builder writes to the given path. Any failure is logged and
 * surfaced as a single InvalidOperationException.
 */
using ExamManagement.Application.Contracts.Models;
using Microsoft.Extensions.Logging;
using Scan.Application.Contracts.Services;
using Scan.Domain.Shared.Contracts.Export;
using Scan.Domain.Shared.Models.Export;
using Shared.Application.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using Scan.Domain.Shared.Contracts;
using ExamManagement.Application.Contracts.Services;
using IScanService = Scan.Domain.Shared.Contracts.IScanService;
using Auditorium = Scan.Domain.Shared.Models.Export.Auditorium;

namespace Scan.Application.Services
{
    internal class OriginalScanExportService : IOriginalScanExportService
    {
        private readonly ISettingsService _settingsService;
        private readonly IExamModulesService _examModulesService;
        private readonly IScanAuditoriumService _scanAuditoriumService;
        private readonly IScanStatsService _statisticService;
        private readonly IScanService _scanService;
        private readonly IExportPackageBuilder _exportBuilder;
        private readonly IConfigurationService _configService;
        private readonly ILogger<OriginalScanExportService> _logger;
        private readonly IMapper _mapper;

        public OriginalScanExportService(ISettingsService settingsService, 
            IExamModulesService examModulesService, 
            IScanAuditoriumService scanAuditoriumService,
            IScanStatsService statisticService,
            IScanService scanService,
            IExportPackageBuilder exportBuilder,
            IConfigurationService configService,
            ILogger<OriginalScanExportService> logger, 
            IMapper mapper)
        {
            _settingsService = settingsService;
            _examModulesService = examModulesService;
            _scanAuditoriumService = scanAuditoriumService;
            _statisticService = statisticService;
            _scanService = scanService;
            _exportBuilder = exportBuilder;
            _configService = configService;
            _logger = logger;
            _mapper = mapper;
        }
       

        public async Task Export(int examModuleId, List<int> scanAuditoriumExamIds, string path)
        {
            try
            {               
                var station = await _settingsService.GetStationAsync();
                var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
                var examInfo = _mapper.Map<ExamInfo>(station);
                // The second Map writes the exam module's members onto the instance already filled
                // from the station, so module values replace station values wherever both map the
                // same member.
                examInfo = _mapper.Map<ExamModule, ExamInfo>(examModule, examInfo);
                // ExamType comes from configuration and is set after both mappings so neither of
                // them overrides it.
                examInfo.ExamType = _configService.ExamType;
                // The same examInfo object is passed for every auditorium; an empty id list still
                // loads station and module but builds nothing.
                foreach (var scanAuditoriumExamId in scanAuditoriumExamIds)
                {
                    var scanAud = await _scanAuditoriumService.GetAsync(scanAuditoriumExamId);

                    var stats = await _statisticService.GetStatItemsAsync(scanAuditoriumExamId);
                    var scans = await _scanService.GetDomainScansAsync(scanAuditoriumExamId, true, false);

                    var auditorium = _mapper.Map<Auditorium>(scanAud);
                    // Statistics are mapped onto the auditorium object from the previous line,
                    // adding to the fields it already holds.
                    auditorium = _mapper.Map(stats, auditorium);

                    // Build is called once per auditorium exam with the same path, so a failure in
                    // a later iteration comes after earlier iterations have already called Build.
                    _exportBuilder
                        .AddExamInfo(examInfo)
                        .AddAuditoriumInfo(auditorium)
                        .AddScans(scans)
                        .IncludeOriginalScanImage()
                        .Build(path);
                }               
            }
            catch (Exception ex)
            {
                // The original exception goes only to the log; the thrown one carries a fixed
                // message and no inner exception, so callers see neither the cause nor which
                // auditorium failed.
                _logger.LogError(ex, "OriginalScanExportService.Export error.");
                throw new InvalidOperationException("Некорректное сохранение файла, повторите действие.");
            }
        }
    }
}
