/*
 * Carries a destination path and an exam module id, matching the arguments of the export services'
 * Export methods.
 */
namespace Scan.Application.Contracts.Models;

public class ExportInput
{
    public string Path { get; set; }
    public int ExamModuleId { get; set; }
}
