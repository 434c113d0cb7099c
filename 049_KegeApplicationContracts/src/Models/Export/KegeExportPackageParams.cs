/*
 * Holds one full path; IPackageService.PackAsync receives a list of these.
 */
namespace Kege.Application.Contracts.Models.Export;

/// <inheritdoc />
public class KegeExportPackageParams
{
    public string FullFileName { get; set; }
}
