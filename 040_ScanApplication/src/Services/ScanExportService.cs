/*
 * Exports scanned exam results as .bnk packages, one per selected scan-auditorium, into the folder
 * given by the caller. Export builds exam details once from the station settings, the exam module
 * and the configured exam type. For each auditorium it gathers the record, change log, statistics
 * and scans, and deletes earlier .bnk files for the same region, subject, date and auditorium. It
 * then builds the new package and records the export time. GetOldBnkFiles decides which files are
 * earlier exports by reading each package's metadata through ReadMetadataFromPackage.
 */
using System.Globalization;
using AutoMapper;
using Data.Transfer.Enities;
using ExamManagement.Application.Contracts.Services;
using Microsoft.Extensions.Logging;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Scan.Domain.Shared;
using Scan.Domain.Shared.Contracts.Export;
using Scan.Domain.Shared.Models.Export;
using Scan.Domain.Shared.Models.ScanStatistic;
using Shared.Application.Contracts.Services;

namespace Scan.Application.Services
{
    public class ScanExportService : IScanExportService
    {
        private readonly IConfigurationService _configService;
        private readonly IDataPackageSerialiser _dataPackageSerializer;
        private readonly IExamModulesService _examModulesService;
        private readonly IExportPackageBuilder _exportBuilder;
        private readonly ILogger<ScanExportService> _logger;
        private readonly IMapper _mapper;
        private readonly IScanAuditoriumService _scanAuditoriumService;
        private readonly global::Scan.Domain.Shared.Contracts.IScanService _scanService;
        private readonly ISettingsService _settingsService;
        private readonly global::Scan.Domain.Shared.Contracts.IScanStatsService _statisticService;

        public ScanExportService(ISettingsService settingsService,
            IExamModulesService examModulesService,
            IScanAuditoriumService scanAuditoriumService,
            global::Scan.Domain.Shared.Contracts.IScanStatsService statisticService,
            global::Scan.Domain.Shared.Contracts.IScanService scanService,
            IExportPackageBuilder exportBuilder,
            IConfigurationService configService, ILogger<ScanExportService> logger, IMapper mapper, IDataPackageSerialiser dataPackageSerializer)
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
        /// Virtual so a derived exporter can enable exporting original images; Export itself always
        /// requests scans with includeOriginal false.
        /// </summary>
        public virtual bool IsAllowExportOriginal()
        {
            return false;
        }

        /// <summary>
        /// Virtual flag that derived exporters can override; it is not read within this class.
        /// </summary>
        public virtual bool IsCryptoRequired()
        {
            return true;
        }

        public async Task Export(int examModuleId, List<int> scanAuditoriumExamIds, string path)
        {
            try
            {
                // One timestamp is taken before the loop, so every auditorium in a single call
                // gets the same export time.
                var time = DateTime.Now;
                var station = await _settingsService.GetStationAsync();
                var module = await _examModulesService.GetExamModuleAsync(examModuleId);

                // The module is mapped onto the station-based object, so its mapped fields
                // overwrite any the station also set. ExamType is assigned last, so the configured
                // value wins over both.
                var examInfo = _mapper.Map<ExamInfo>(station);
                examInfo = _mapper.Map(module, examInfo);
                examInfo.ExamType = _configService.ExamType;
                var includeDeleted = false;

                foreach (var scanAuditoriumExamId in scanAuditoriumExamIds)
                {
                    var scanAuditorium = await _scanAuditoriumService.GetAsync(scanAuditoriumExamId);
                    var changeLog = await _scanAuditoriumService.GetChangeLogAsync(scanAuditoriumExamId);

                    var stats = await _statisticService.GetStatItemsAsync(scanAuditoriumExamId);
                    var scans = await _scanService.GetDomainScansAsync(scanAuditoriumExamId, includeOriginal: false, includeDeleted);
                    // Statistics are mapped onto the same Auditorium instance, adding to or
                    // overwriting fields mapped from the scan-auditorium record.
                    var auditorium = _mapper.Map<Scan.Domain.Shared.Models.Export.Auditorium>(scanAuditorium);
                    auditorium = _mapper.Map(stats, auditorium);
                    var auditoriumLogs = _mapper.Map<List<Scan.Domain.Shared.Models.Export.AuditoriumLog>>(changeLog);

                    // The search runs before Build, so the package written in this iteration
                    // cannot be among the files deleted.
                    var oldFiles = GetOldBnkFiles(path, examInfo, auditorium);
                    if (oldFiles.Count > 0)
                    {
                        DeleteOldBnkFiles(oldFiles);
                    }

                    // Build only runs after the old files for this auditorium are deleted. If
                    // Build throws, the loop stops: auditoriums already processed keep their new
                    // files and export times, later ones are untouched.
                    _exportBuilder
                        .AddExamInfo(examInfo)
                        .AddAuditoriumInfo(auditorium)
                        .AddAuditoriumChangeLog(auditoriumLogs)
                        .AddScans(scans)
                        .Build(path);

                    // The export time is stored only after Build returns without an exception.
                    await _scanAuditoriumService.UpdateExportTime(scanAuditoriumExamId, time);
                }

                return; 
            }
            catch (Exception ex)
            {
                // The original exception is logged in full; callers receive only its message
                // inside an InvalidOperationException.
                _logger.LogError(ex, "ScanExportService.Export error");
                throw new InvalidOperationException(ex.Message ?? "Некорректное сохранение файла, повторите действие.");
            }
        }

        /// <summary>
        ///     Delete old bank files.
        /// </summary>
        /// <param name="fileNames">List of file names.</param>
        private void DeleteOldBnkFiles(List<string> fileNames)
        {
            // Each file is deleted independently: a failure is logged without the exception
            // details and the loop moves on, so one locked file does not stop the export.
            foreach (var file in fileNames)
            {
                try
                {
                    File.Delete(file);
                }
                catch
                {
                    _logger.LogError("Can't remove file " + file + ".");
                }
            }
        }

        /// <summary>
        ///     Gets file names for selected scanaditorium.
        /// </summary>
        /// <param name="path">Parh where bnk files is located.</param>
        /// <param name="examInfo">Exam information.</param>
        /// <param name="auditorium">Scanauditorium information.</param>
        private List<string> GetOldBnkFiles(string path, ExamInfo examInfo, Scan.Domain.Shared.Models.Export.Auditorium auditorium)
        {
            // The numeric codes are zero-padded, so region 7 and station 12 give a folder starting
            // "07_0012_", followed by the exam date as yyyyMMdd.
            var searchPath = Path.Combine(path, "PPE_Results_EGE",
                $"{examInfo.RegionCode:00}_{examInfo.StationCode:0000}_{examInfo.ExamDate:yyyyMMdd}");
            var fileNames = new List<string>();
            if (!Directory.Exists(searchPath))
            {
                return fileNames;
            }

            // Only the top level of the folder is searched; subfolders are not scanned.
            var filePaths = Directory.GetFiles(searchPath, "*.bnk");

            foreach (var filePath in filePaths)
            {
                try
                {
                    var metadata = ReadMetadataFromPackage(filePath);
                    // Packages with no readable metadata are skipped and so never deleted.
                    if (metadata == null)
                    {
                        continue;
                    }

                    // The metadata date must be in dd.MM.yyyy form; anything else throws, is
                    // caught below, and the file is kept. The parsed value has no time of day, so
                    // the equality below holds only when ExamDate also has none.
                    var metadataExamDate = DateTime.ParseExact(metadata.ExamDate, "dd.MM.yyyy", CultureInfo.InvariantCulture);

                    if (examInfo.RegionCode == metadata.RegionCode && examInfo.SubjectCode == metadata.SubjectCode &&
                        examInfo.ExamDate == metadataExamDate)
                    {
                        // A package is removed when any of its listed auditoriums matches, even if
                        // it also lists others.
                        var metadataAuditorium =
                            metadata.Auditorium.FirstOrDefault(a => a.AuditoryCode == auditorium.AuditoriumCode);
                        if (metadataAuditorium != null)
                        {
                            fileNames.Add(filePath);
                        }
                    }
                }
                catch
                {
                    _logger.LogError("Ошибка при чтении метаданных " + filePath + ".");
                }
            }

            return fileNames;
        }

        /// <summary>
        ///     Read metadata from package file.
        /// </summary>
        /// <param name="fileName">File name of the bnk package.</param>
        private DataPackage ReadMetadataFromPackage(string fileName)
        {
            // The stream is opened read-only and disposed on return, so the file is no longer held
            // open when DeleteOldBnkFiles later deletes it.
            using var input = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            var metadata = _dataPackageSerializer.ReadDataPackageMetadata(input);

            return metadata;
        }

    }
}
