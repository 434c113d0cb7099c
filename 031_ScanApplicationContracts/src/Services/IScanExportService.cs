/*
 * Exports scans of the chosen scan auditorium exams to a path, and reports whether exporting
 * originals is allowed and whether cryptography is required.
 */
namespace Scan.Application.Contracts.Services;

public interface IScanExportService
{
    bool IsAllowExportOriginal();
    bool IsCryptoRequired();
    Task Export(int examModuleId, List<int> scanAuditoriumExamIds, string path);
}
