/*
 * Loads, checks, lists and deletes internet packages, and finds the package and affected modules
 * for an exam module. The delete methods return lists of strings.
 */
using ExamManagement.Application.Contracts.Models;

namespace ExamManagement.Application.Contracts.Services;

public interface IInternetPackageService
{
    Task<List<InternetPackage>> GetAsync();

    Task<InternetPackage?> GetAsync(int id);

    Task<InternetPackage?> GetByExamModuleAsync(int examModuleId);

    /// <summary>
    /// Reports CanDownload and ConfirmationRequired for a file name. DownloadAsync separately takes
    /// a force flag.
    /// </summary>
    Task<InternetPackageCheckResult> CheckAsync(string packageFileName);

    Task<InternetPackageUploadResult> DownloadAsync(string fullFileName, bool force);

    /// <summary>
    /// Unlike DownloadAsync, upload is tied to an existing exam module Id.
    /// </summary>
    Task<InternetPackageUploadResult> UploadNewInternetPackageAsync(string fullFileName, int examModuleId);

    Task CheckInternetPackageIntegrityAsync(int examModuleId);

    /// <summary>
    /// Удалить полные пакеты.
    /// </summary>
    Task<List<string>> DeleteFullPackagesAsync();

    /// <summary>
    /// Удалить старый полный пакет.
    /// </summary>
    Task<List<string>> DeleteOldFullPackageAsync();
    
    Task<List<ExamModule>> GetAffectedModulesByExamModuleAsync(int examModuleId);
}
