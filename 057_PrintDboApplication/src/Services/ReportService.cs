/*
 * Writes a station client act report to disk. SaveActAsync gathers the station codes from
 * settings, the software version, and the computer hash, hash value and info. It fills an
 * ActStationClientReport as a non-reserve exam with empty subject and auditory fields, then
 * serializes it with the injected serializer. The folder is named from the configured report
 * prefix, and the file name joins that prefix with zero-padded region, station and computer
 * numbers.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ExamManagement.Application.Contracts.Services;
using Kim.ProtocolEntities;
using Kim.ProtocolEntities.Acts;
using Kim.Serializer.Serializer;
using PrintDbo.Application.Contracts.Services;
using Scheduler.Core.Enums;
using Shared.Application.Contracts.Services;

namespace PrintDbo.Application.Services;

internal class ReportService : IReportService
{
  private readonly IComputerInfoService _computerInfoService;
  private readonly IBSerializer _serializer;
  private readonly ISettingsService _settingsService;
  private readonly ISoftwareVersionService _softwareVersionService;
  private readonly IConfigurationService _configurationService;

  public ReportService(
    ISettingsService settingsService,
    ISoftwareVersionService softwareVersionService,
    IConfigurationService configurationService,
    IComputerInfoService computerInfoService,
    IBSerializer serializer
  )
  {
    _settingsService = settingsService;
    _softwareVersionService = softwareVersionService;
    _configurationService = configurationService;
    _computerInfoService = computerInfoService;
    _serializer = serializer;
  }

  /// <summary>
  /// Сохранить Act.dbo2 файлы.
  /// </summary>
  /// <param name="path">Место сохранения.</param>
  public async Task SaveActAsync(string path)
  {
    var station = await _settingsService.GetStationAsync();
    var version = _softwareVersionService.Get().Version;
    var cuHash = await _computerInfoService.GetComputerUniqueHashAsync();
    var cuHashValue = await _computerInfoService.GetComputerUniqueHashValueAsync();
    var info = await _computerInfoService.GetComputerInfoAsync();
    var data = new ActStationClientReport
    {
      RegionCode = station.RegionCode,
      StationCode = station.StationCode,
      SoftVersion = version,
      ComputerInfo = info,
      ComputerUniqueHash = cuHash,
      ComputerUniqueValue = cuHashValue,
      PositionNumber = station.ComputerNumber,
      IsReserve = false,
      CreateDate = DateTime.Now,
      ExamType = ExamType.Exam,
      SubjectName = "",
      SubjectCode = 0,
      AuditoryCode = 0
    };

    var fileName = GetActDboFileName(station, GetTargetDir(path));
    // FileMode.Create overwrites an existing act for the same station and computer, so repeated
    // saves keep only the latest report. await using disposes the stream once serialization has
    // finished.
    await using FileStream fs = new(fileName, FileMode.Create);
    await _serializer.SerializeAsync(data, fs);
  }

  protected string GetTargetDir(string path)
  {
    var targetDirectory = Path.Combine(path, "PPE_Export_" + _configurationService.ReportPrefix);
    // Directory.CreateDirectory also creates any missing parent folders. The Exists check only
    // skips the call when the folder is already there.
    if (!Directory.Exists(targetDirectory)) Directory.CreateDirectory(targetDirectory);
    return targetDirectory;
  }

  private string GetActDboFileName(ExamManagement.Application.Contracts.Models.Station station, string directory)
  {
    // For prefix X, region 7, station 12 and computer 3 the name is ACT_DBO2_X_07_0012_003.dat.
    // The format strings only pad with zeros, so longer numbers appear in full rather than being
    // cut.
    var actFileName =
      $"ACT_DBO2_{_configurationService.ReportPrefix}_{station.RegionCode:00}_{(station.StationCode):0000}_{station.ComputerNumber:000}.dat";
    return Path.Combine(directory, actFileName);
  }
}
