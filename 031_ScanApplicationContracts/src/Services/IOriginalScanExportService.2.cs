/*
 * Exports the original scans of the chosen auditoriums of a module into a path.
 */
namespace Scan.Application.Contracts.Services;

public interface IOriginalScanExportService
{
    Task Export(int examModuleId, List<int> scanAuditoriumExamIds, string path);
}
