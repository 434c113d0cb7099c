/*
 * Reports whether a module type has test forms and copies them to a path.
 */
using ExamManagement.Domain.Shared.Enums;

namespace Scan.Domain.Shared.Contracts.TestForms;
public interface ITestFormsRepository
{
    bool HasTestForms(ModuleType moduleType);
    Task CopyToAsync(string path);
}
