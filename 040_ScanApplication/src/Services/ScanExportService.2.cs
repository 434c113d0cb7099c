/*
 * Builds one export package per listed auditorium with the export builder, first deleting older
 * .bnk packages for the same region, subject, exam date and auditorium. Export combines the
 * station settings, the exam module and the configured exam type into one exam description. For
 * each auditorium it then loads the auditorium record, its change log, statistics and scans, maps
 * them, and clears old packages found by GetOldBnkFiles. Old packages are recognised only by
 * reading their metadata through the package serialiser. After each build the auditorium's export
 * time is stored.
 */
using AutoMapper;

using Data.Transfer.Enities;

using ExamManagement.Application.Contracts.Services;
using ExamManagement.Domain.Shared.Constants;

using Microsoft.Extensions.Logging;

using Scan.Application.Contracts.Services;
using Scan.Domain.Shared.Constants;
using Scan.Domain.Shared.Contracts;
using Scan.Domain.Shared.Contracts.Export;
using Scan.Domain.Shared.Entities;
using Scan.Domain.Shared.Models.Export;
using Scan.Domain.Shared.Models.ScanAuditorium;

using Shared.Application.Contracts.Services;

using System.Globalization;

namespace Scan.Application.Services;

public class ScanExportService : IScanExportService
{
    private readonly IConfigurationService _configService;
    private readonly IDataPackageSerialiser _dataPackageSerializer;
    private readonly IExamModulesService _examModulesService;
    private readonly IExportPackageBuilder _exportBuilder;
    private readonly ILogger<ScanExportService> _logger;
    private readonly IMapper _mapper;
    private readonly IScanAuditoriumService _scanAuditoriumService;
    private readonly IScanService _scanService;
    private readonly ISettingsService _settingsService;
    private readonly IScanStatsService _statisticService;

    public ScanExportService(
        ISettingsService settingsService,
        IExamModulesService examModulesService,
        IScanAuditoriumService scanAuditoriumService,
        IScanStatsService statisticService,
        IScanService scanService,
        IExportPackageBuilder exportBuilder,
        IConfigurationService configService, ILogger<ScanExportService> logger,
        IMapper mapper, IDataPackageSerialiser dataPackageSerializer)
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
        _dataPackageSerializer = dataPackageSerializer;
    }

    /// <summary>
    /// Virtual so a derived service can change the answer; this class always reports false.
    /// </summary>
    public virtual bool IsAllowExportOriginal()
    {
        return false;
    }

    /// <summary>
    /// Virtual hook; this class always reports true.
    /// </summary>
    public virtual bool IsCryptoRequired()
    {
        return true;
    }

    public async Task Export(int examModuleId, List<int> scanAuditoriumExamIds, string path)
    {
        try
        {
            // Taken once before the loop, so every auditorium exported in this call gets the same
            // export time.
            var exportTime = DateTime.Now;
            var station = await _settingsService.GetStationAsync();
            var examModule = await _examModulesService.GetExamModuleAsync(examModuleId);

            var examInfo = _mapper.Map<ExamInfo>(station);
            // Mapping into the existing object overlays exam module values on the station values,
            // so the module wins for any member both map to.
            examInfo = _mapper.Map(examModule, examInfo);
            examInfo.ExamType = _configService.ExamType;

            var includeDeleted = false;

            foreach (var scanAuditoriumExamId in scanAuditoriumExamIds)
            {
                var scanAud = await _scanAuditoriumService.GetAsync(scanAuditoriumExamId);
                var changeLog = await _scanAuditoriumService.GetChangeLogAsync(scanAuditoriumExamId);
                var stats = await _statisticService.GetStatItemsAsync(scanAuditoriumExamId);
                var scans = await _scanService.GetDomainScansAsync(scanAuditoriumExamId, false, includeDeleted);
                var auditorium = _mapper.Map<Auditorium>(scanAud);
                auditorium = _mapper.Map(stats, auditorium);
                var auditoriumLog = _mapper.Map<List<AuditoriumLog>>(changeLog);

                // Old packages are looked up and removed before Build, so the new package for this
                // auditorium does not sit beside an older one.
                var oldPackageList = GetOldBnkFiles(path, examInfo, auditorium);

                if (oldPackageList.Count > 0)
                {
                    DeleteOldBnkFiles(oldPackageList);
                }

                _exportBuilder
                    .AddExamInfo(examInfo)
                    .AddAuditoriumInfo(auditorium)
                    .AddAuditoriumChangeLog(auditoriumLog)
                    .AddScans(scans)
                    .Build(path);

                // Reached only after Build returns, so a failed build leaves the stored export
                // time unchanged.
                await _scanAuditoriumService.UpdateExportTime(scanAuditoriumExamId, exportTime);
            }
        }
        catch (Exception e)
        {
            // Any failure stops the loop: auditoriums before it stay exported, later ones are not
            // processed, and the caller sees an InvalidOperationException carrying the original
            // message.
            _logger.LogError(e, "ScanExportService.Export error");
            throw new InvalidOperationException(e.Message ?? "Некорректное сохранение файла, повторите действие.");
        }
    }

    /// <summary>
    /// Each file is deleted on its own; a failure is logged by name only and the remaining files
    /// are still tried.
    /// </summary>
    private void DeleteOldBnkFiles(List<string> fileNames)
    {
        foreach (var fileName in fileNames)
            try
            {
                File.Delete(fileName);
            }
            catch
            {
                _logger.LogError("Can't remove file " + fileName + ".");
            }
    }

    private List<string> GetOldBnkFiles(string path, ExamInfo examInfo, Auditorium auditorium)
    {
        // A region code of 7 and station code of 12 give a folder named "07_0012_" followed by the
        // exam date as yyyyMMdd, under PPE_Results_EGE.
        var exportFolder = Path.Combine(path, "PPE_Results_EGE",
            $"{examInfo.RegionCode:00}_{examInfo.StationCode:0000}_{examInfo.ExamDate:yyyyMMdd}");

        var result = new List<string>();

        // A missing folder means there is nothing to replace, so an empty list is returned.
        if (!Directory.Exists(exportFolder)) return result;

        var files = Directory.GetFiles(exportFolder, "*.bnk");

        foreach (var fileName in files)
            try
            {
                var metadata = ReadMetadataFromPackage(fileName);
                // Packages without readable metadata are skipped, not deleted.
                if (metadata == null) continue;

                // The stored date has no time part, so it matches only when examInfo.ExamDate
                // compares equal to that day at midnight.
                var date = DateTime.ParseExact(metadata.ExamDate, "dd.MM.yyyy", CultureInfo.InvariantCulture);

                // The station code is not compared here because it is already part of the folder
                // name.
                if (examInfo.RegionCode == metadata.RegionCode &&
                    examInfo.SubjectCode == metadata.SubjectCode &&
                    examInfo.ExamDate == date)
                {
                    // One auditorium entry with the same code is enough to mark the whole package
                    // file for deletion.
                    var existsAuditoria = metadata.Auditorium
                        .FirstOrDefault(a => a.AuditoryCode == auditorium.AuditoriumCode);

                    if (existsAuditoria != null) 
                        result.Add(fileName);
                }
            }
            catch
            {
                // Any error while opening, reading or parsing one file is logged, and that file is
                // kept and not returned for deletion.
                _logger.LogError("Ошибка при чтении метаданных " + fileName + ".");
            }

        return result;
    }

    private DataPackage ReadMetadataFromPackage(string fileName)
    {
        // The using declaration closes the file when the method returns, so the handle is released
        // before DeleteOldBnkFiles tries to remove it.
        using var inputFile = new FileStream(fileName, FileMode.Open, FileAccess.Read);
        return _dataPackageSerializer.ReadDataPackageMetadata(inputFile);
    }
}
