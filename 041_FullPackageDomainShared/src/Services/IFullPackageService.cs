/*
 * Declares package operations, most keyed by a package hash string, with only DeleteOldPackage and
 * FileExists synchronous. The alias makes FullPackageMetadata mean the Models type, ahead of any
 * same-named type imported from Kim.Entities.Packages.
 */
using FullPackage.Domain.Shared.Models;
using Kim.Entities.Packages;
using FullPackageMetadata = FullPackage.Domain.Shared.Models.FullPackageMetadata;

namespace FullPackage.Domain.Shared.Services;

public interface IFullPackageService
{
    Task<FullPackageMetadata> ReadMetadataAsync(string packageHash);
    Task<FullPackageMetadata> ReadMetadataByPathAsync(string fullPath);

    Task SaveFileAsync(string fullFileName);

    Task DeleteFileAsync(string packageHash);

    Task<List<KimPackage>> ReadFullPackageAsync(string packageHash, PackageType packageType);

    List<string> DeleteOldPackage(List<FullPackageFile> collection);

    bool FileExists(string packageHash);
}
