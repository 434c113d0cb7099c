/*
 * Empty marker over IExportPackageBuilder, so test-package builders resolve by their own type.
 */
namespace Scan.Domain.Shared.Contracts.Export;

public interface IExportTestPackageBuilder : IExportPackageBuilder
{
}
