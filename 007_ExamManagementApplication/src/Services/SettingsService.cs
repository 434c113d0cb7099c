/*
 * Reads and saves the station's details together with the system date-time checklist flag. It also
 * packs the application's log folder into a zip archive named after the station. Reads and writes
 * go through the repository's ExecuteAsync and treat the first Stations row as the station.
 * SaveStationInfo reuses GetStationAsync to build the archive name. It logs any failure and turns
 * it into a single InvalidOperationException.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Domain.Shared.Enums;
using ExamManagement.Ef;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Repository.Ef;
using Shared.Application.Contracts.Services;
using Shared.Domain.Contracts;
using System;
using System.IO;
using System.Threading.Tasks;

namespace ExamManagement.Application.Services
{
    public class SettingsService : ISettingsService
    {
        private readonly IComputerInfoService _computerInfoService;
        private readonly IRepository<ExamManagementDbContext> _repository;
        private readonly IConfigurationService _configService;
        private readonly ILogger<SettingsService> _logger;
        private readonly IMapper _mapper;
        private readonly IConfiguration _configuration;
        private readonly IZipHelper _zipHelper;

        public SettingsService(IConfiguration configuration, IZipHelper zipHelper,
            IConfigurationService configService,
            IComputerInfoService computerInfoService, IRepository<ExamManagementDbContext> repository,
            ILogger<SettingsService> logger, IMapper mapper)
        {
            _configuration = configuration;
            _zipHelper = zipHelper;
            _configService = configService;
            _computerInfoService = computerInfoService;
            _repository = repository;
            _logger = logger;
            _mapper = mapper;
        }

        public async Task<Settings> GetSettingsAsync()
        {
            return await _repository.ExecuteAsync(async ctx =>
            {
                var station = await ctx.Stations.FirstOrDefaultAsync();
                // FirstAsync throws if no SysDateTimeChecked checklist item exists, while a
                // missing station is simply passed to the mapper as null.
                var chkSysDatetime = await ctx.Checklists.FirstAsync(i => i.ChecklistItemType == ChecklistItemType.SysDateTimeChecked);

                return new Settings()
                {
                    Station = _mapper.Map<Station>(station),
                    SysDateTimeChecked = chkSysDatetime.Completed,
                };
            });
        }

        public async Task<Settings> SaveSettingsAsync(Settings settings)
        {
            return await _repository.ExecuteAsync(async ctx =>
            {
                try
                {
                    var entity = _mapper.Map<Domain.Shared.Entities.Station>(settings.Station);
                    var chkSysDatetime = await ctx.Checklists.FirstAsync(i => i.ChecklistItemType == ChecklistItemType.SysDateTimeChecked);

                    // The station write and the checklist flag update are committed in one
                    // transaction.
                    await using var tran = await ctx.Database.BeginTransactionAsync();
                    // When a station row exists, the mapped entity is attached with Update, which
                    // relies on the key mapped from settings.Station. An empty table gets an
                    // insert instead.
                    if (await ctx.Stations.AnyAsync())
                    {
                        ctx.Stations.Update(entity);
                    }
                    else
                    {
                        await ctx.Stations.AddAsync(entity);
                    }

                    chkSysDatetime.Completed = settings.SysDateTimeChecked;
                    await ctx.SaveChangesAsync();
                    await tran.CommitAsync();

                    // The format specifiers pad with zeros: region 7, code 42 and computer 3 are
                    // logged as 07, 0042 and 003.
                    _logger.LogInformation($"Реквизиты станции сохранены:\nРегион - {(int)entity.RegionCode:00}, ППЭ - {entity.Code:0000}, № компьютера - {entity.ComputerNumber:000}");

                    return new Settings()
                    {
                        Station = _mapper.Map<Station>(entity),
                        SysDateTimeChecked = settings.SysDateTimeChecked,
                    };
                }
                catch (Exception ex)
                {
                    // The error is logged and rethrown unchanged, after the transaction has been
                    // disposed without a commit.
                    _logger.LogError(ex, "Ошибка сохранения реквизитов станции.");

                    throw;
                }
            });
        }

        public async Task<Station> GetStationAsync()
        {
            return await _repository.ExecuteAsync(async ctx =>
            {
                var item = await ctx.Stations.FirstOrDefaultAsync();

                return _mapper.Map<Station>(item);
            });
        }

        public async Task SaveStationInfo(string path)
        {
            try
            {

                // The log folder is the directory part of the path configured for the first
                // Serilog sink.
                var logPath = Path.GetDirectoryName(_configuration["Serilog:WriteTo:0:Args:path"]);
                // A %appdata% placeholder in that path is replaced, ignoring case, with the
                // current user's roaming application data folder, because Path methods do not
                // expand such placeholders.
                logPath = logPath.Replace("%appdata%", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                , StringComparison.InvariantCultureIgnoreCase);


                var station = await GetStationAsync();
                var zipFilePath = Path.Combine(path, GetLogFileName(station));
                _zipHelper.CompressDirectory(logPath, zipFilePath, "NotReadebleData0)");

                // An empty archive file is treated as a failed save.
                FileInfo fileInfo = new FileInfo(zipFilePath);
                if (fileInfo.Length == 0)
                {
                    throw new FileLoadException($"File length is zero.");
                }
            }

            catch (Exception ex)
            {
                _logger.LogError(ex, "Ошибка сохранения сведений о работе станции.");

                // Every failure, including a missing configuration key or the zero-length check,
                // reaches the caller as the same InvalidOperationException. The original exception
                // appears only in the log.
                throw new InvalidOperationException("Некорректное сохранение файла, повторите действие.");
            }
        }

        /// <summary>
        /// With a station, the name starts with region, station code and computer number padded to
        /// 2, 4 and 3 digits, followed by the app name, LOG and the local timestamp. Without a
        /// station, only the app name, LOG and the timestamp remain.
        /// </summary>
        private string GetLogFileName(Station station)
        {
            return station == null
                    ? $"{_configService.AppName}_LOG_{DateTime.Now:yyyyMMdd_HHmmss}.zip"
                    : $"{station.RegionCode:00}_{station.StationCode:0000}_{station.ComputerNumber:000}_{_configService.AppName}_LOG_{DateTime.Now:yyyyMMdd_HHmmss}.zip";
        }
    }
}
