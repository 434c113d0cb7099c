/*
 * Package export for an exam module: CheckAsync reports a result per package, PackAsync takes
 * package parameters and a target path and returns a File, and old packages or cover documents
 * found under a path can be removed with DeleteOldFiles.
 */
using Voice.Application.Contracts.Models.Export;
using File = Shared.Application.Contracts.Models.File;

namespace Voice.Application.Contracts.Services;

public interface IPackageService
{
    Task<List<CheckAnswersResult>> CheckAsync(int examModuleId, string path);
    Task<File> PackAsync(int examModuleId, List<ExportPackageParams> packageParams, string targetPath);
    Task<List<ExportItem>> GetOldPackagesOrCoverDocsAsync(int examModuleId, string path);
    /// <summary>
    /// Synchronous; it takes ExportItem entries of the kind GetOldPackagesOrCoverDocsAsync returns.
    /// </summary>
    void DeleteOldFiles(List<ExportItem> items);
}
