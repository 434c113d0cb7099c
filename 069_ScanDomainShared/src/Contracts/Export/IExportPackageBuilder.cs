/*
 * Fluent contract for building an export package: every Add method and IncludeOriginalScanImage
 * return the builder, so exam, auditorium, change-log and scan data can be chained.
 */
using Scan.Domain.Shared.Entities;
using Scan.Domain.Shared.Models.Export;

namespace Scan.Domain.Shared.Contracts.Export;

public interface IExportPackageBuilder
{
    IExportPackageBuilder AddExamInfo(ExamInfo examInfo);
    IExportPackageBuilder AddAuditoriumInfo(Auditorium auditoriumInfo);
    IExportPackageBuilder AddAuditoriumName(string auditoriumCode);
    IExportPackageBuilder AddAuditoriumChangeLog(List<AuditoriumLog> changeLog);
    IExportPackageBuilder AddScans(IEnumerable<ScanMetadata> scans);
    IExportPackageBuilder IncludeOriginalScanImage();
    /// <summary>
    /// Ends the chain, since it returns void, and takes the output path for the package.
    /// </summary>
    void Build(string path);
}
