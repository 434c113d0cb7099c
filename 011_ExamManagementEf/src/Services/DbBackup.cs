/*
 * Makes a password-protected zip backup of the SQLite database. It copies the live database with
 * the SQLite online backup API into a file in a sibling backup folder, then closes and unpools
 * both connections. It zips that copy and deletes the unzipped file. Any failure is logged and
 * rethrown to the caller.
 */
using System.Data.Common;

using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

using Shared.Application.Contracts.Services;
using Shared.Domain.Contracts;
using Shared.Ef.Extensions;
using Shared.Ef.Services;

namespace ExamManagement.Ef.Services;

internal class DbBackup : IDbBackup
{
  private readonly IConfiguration _config;
  private readonly IConfigurationService _configurationService;
  private readonly IDbSettings _dbSettings;
  private readonly ILogger<DbBackup> _logger;
  private readonly IZipHelper _zipHelper;

  public DbBackup(
          IConfigurationService configurationService,
          IConfiguration config,
          IDbSettings dbSettings,
          IZipHelper zipHelper,
          ILogger<DbBackup> logger)
  {
    _configurationService = configurationService;
    _config = config;
    _dbSettings = dbSettings;
    _zipHelper = zipHelper;
    _logger = logger;
  }

  public async Task BackupAsync(int regionCode, int stationCode)
  {
    try
    {
      _logger.LogInformation($"Начало бекапирования БД для Регион {regionCode:00}, ППЭ: {stationCode:0000}.");

      var pass = _dbSettings.GetPass();

      // The backup folder is the configured database path with "Database" replaced, ignoring case.
      // For example, "%appdata%\App\Database" becomes "%appdata%\App\Backup".
      var backupDir = _config["DbNames:AppDbPath"]
        .Replace("Database", "Backup", StringComparison.InvariantCultureIgnoreCase);

      _logger.LogInformation("backup directory: " + backupDir);

      var targetDir = backupDir.Replace("%appdata%", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
              StringComparison.InvariantCultureIgnoreCase);

      // For region 7 and station 42 the name starts "07_0042_", followed by the app name and a
      // local timestamp, so backups taken in different seconds get distinct names.
      var zipFn = $"{regionCode:00}_{stationCode:0000}_{_configurationService.AppName}_backupdb_{DateTime.Now:yyyyMMdd_HHmmss}";
      var targetFn = Path.Combine(targetDir, zipFn + ".zip");

      var sourceConn = _config["DbNames:AppDbPath"]
        .BuildConnectionString(_config["DbNames:AppDb"], pass);

      var destConn = backupDir
        .BuildConnectionString(_config["DbNames:AppDb"], pass);

      await using var source = new SqliteConnection(sourceConn);
      await using var dest = new SqliteConnection(destConn);

      await source.OpenAsync();
      await dest.OpenAsync();

      source.BackupDatabase(dest);

      await dest.CloseAsync();
      await source.CloseAsync();

      // Pooled handles can keep the database files open. Clearing both pools lets the copy be
      // zipped and deleted below.
      SqliteConnection.ClearPool(source);
      SqliteConnection.ClearPool(dest);

      var backFn = Path.Combine(targetDir, _config["DbNames:AppDb"].AddVersionToDbName());

      _zipHelper.Compress(targetFn, null, new[] { backFn }, "ZIP_PASSWORD_PLACEHOLDER");
      File.Delete(backFn);

      _logger.LogInformation("Копия БД " + zipFn + " выполнена");
    }
    catch (Exception ex)
    {
      _logger.LogError(ex, "Ошибка создания backup");
      // Rethrows after logging so callers still see the failure.
      throw;
    }
  }
}
