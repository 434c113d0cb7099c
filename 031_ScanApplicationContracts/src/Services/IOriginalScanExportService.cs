/*
 * Exports original scans of the chosen scan auditorium exams of an exam module to a path.
 */
namespace Scan.Application.Contracts.Services;

public interface IOriginalScanExportService
{
    Task Export(int examModuleId, List<int> scanAuditoriumExamIds, string path);
}
