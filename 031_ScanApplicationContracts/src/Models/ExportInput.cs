/*
 * Bundles the target path and exam module id that an export takes.
 */
namespace Scan.Application.Contracts.Models;

public class ExportInput
{
    public string Path { get; set; }
    public int ExamModuleId { get; set; }
}
