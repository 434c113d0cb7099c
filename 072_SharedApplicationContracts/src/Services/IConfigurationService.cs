/*
 * Exposes read-only application settings, including feature flags, display and report names, exam
 * and encryption types and the package path. It also offers three operations: a version
 * availability check, an OS version query and an asynchronous step that grants folder permissions.
 */
using Scheduler.Core.Enums;
using Shared.Application.Contracts.Enums;
using System.Threading.Tasks;

namespace Shared.Application.Contracts.Services
{
    public interface IConfigurationService
    {
        bool AllowInternetDefaultValue { get; }

        bool AllowChangeModuleType { get; }

        bool ShowCheckEM { get; }
        
        bool LocalOnlyPrinter { get; }

        string AppDisplayName { get; }

        string AppName { get; }

        ExamType ExamType { get; }

        string ReportPrefix { get; }

        EncryptionType EncryptionType { get; }

        string FullPackagePath { get; }
        
        bool UseElVed { get; }

        bool IsCompositeHash { get; }

        bool CreateScanAuditoriumFromKey { get; }

        bool IsCertificatePackageRequired { get; }

        /// <summary>
        /// The bool? result allows a third outcome, null, beside true and false.
        /// </summary>
        Task<bool?> VersionAvailable();

        string GetOsVersion();

        Task GrantFolderPermissions();
    }
}
