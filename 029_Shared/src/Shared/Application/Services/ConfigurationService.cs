using System.Diagnostics;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Scheduler.Core.Enums;
using Shared.Application.Contracts.Enums;
using Shared.Application.Contracts.Services;

namespace Shared.Application.Services;

/// <summary>
/// What the versions share; each version (e.g. ConfigurationServiceEge) gives its names and switches.
/// </summary>
public abstract class ConfigurationService : IConfigurationService
{
    private readonly LinuxVersion _version;
    protected readonly IConfiguration Config;
    protected readonly ILogger Logger;

    protected ConfigurationService(LinuxVersion version, IConfiguration config, ILogger logger)
    {
        _version = version;
        Config = config;
        Logger = logger;
    }

    public abstract bool AllowInternetDefaultValue { get; }
    public virtual bool AllowChangeModuleType => false;
    public abstract bool ShowCheckEM { get; }
    public abstract bool LocalOnlyPrinter { get; }
    public abstract string AppDisplayName { get; }
    public abstract string AppName { get; }
    public abstract ExamType ExamType { get; }
    public abstract string ReportPrefix { get; }
    public abstract EncryptionType EncryptionType { get; }
    public virtual string FullPackagePath => Config["FullPackagePath"];
    public abstract bool UseElVed { get; }

    /// <summary>
    /// The computer hash joins the database's hash with the one the machine-id service computes.
    /// </summary>
    public virtual bool IsCompositeHash => true;

    public abstract bool CreateScanAuditoriumFromKey { get; }
    public abstract bool IsCertificatePackageRequired { get; }

    /// <summary>
    /// Null: no update source is known to this version.
    /// </summary>
    public virtual Task<bool?> VersionAvailable() => Task.FromResult<bool?>(null);

    public string GetOsVersion() => _version.ToString();

    /// <summary>
    /// Opens the folders that all programs share (database, full packages) to every user, so that
    /// programs started under other users can write there too.
    /// </summary>
    public async Task GrantFolderPermissions()
    {
        if (!OperatingSystem.IsLinux())
            return;

        var dbPath = Config["DbNames:AppDbPath"]?.Replace("%appdata%",
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringComparison.InvariantCultureIgnoreCase);
        foreach (var folder in new[] { dbPath, FullPackagePath }.Where(f => !string.IsNullOrEmpty(f)))
        {
            Directory.CreateDirectory(folder);
            using var chmod = Process.Start("chmod", ["-R", "a+rwX", folder]);
            await chmod.WaitForExitAsync();
            Logger.LogInformation($"chmod -R a+rwX {folder}: {chmod.ExitCode}");
        }
    }
}
