/*
 * Gives the GIA-11 exam-point application fixed settings by overriding ConfigurationService
 * properties with constants. The constructor only forwards the injected dependencies to the base
 * class.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Scheduler.Core.Enums;
using Shared.Application.Contracts.Enums;
using Shared.Application.Contracts.Services;
using Shared.Application.Services;

namespace App.Configuration.Ege.Services;

public class ConfigurationServiceEge : ConfigurationService, IConfigurationService
{
    public ConfigurationServiceEge(LinuxVersion version, IConfiguration config,
            ILogger<ConfigurationServiceEge> logger)
        : base(version, config, logger)
    {
    }

    public override bool ShowCheckEM => false;
    public override bool LocalOnlyPrinter => true;
    public override string AppDisplayName => "АРМ ГИА-11 в ППЭ";
    public override bool AllowInternetDefaultValue => false;
    public override string AppName => "GIA11_PPE";
    public override ExamType ExamType => ExamType.GIA11;
    /// <summary>
    /// Derived from ExamType rather than hard-coded. ExamType.GIA11 formats as its member name
    /// "GIA11", and ToUpper leaves it unchanged, so the prefix is "GIA11".
    /// </summary>
    public override string ReportPrefix => $"{ExamType}".ToUpper();
    public override EncryptionType EncryptionType => EncryptionType.EgeGost;
    public override bool UseElVed => false;
    public override bool CreateScanAuditoriumFromKey => true;

    public override bool IsCertificatePackageRequired => true;
}
