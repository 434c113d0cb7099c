/*
 * Row shape for listing exam modules, as GetExamModulesAsync and ChangeModuleTypeAsync return it.
 * It repeats most ExamModule fields and adds InternetPackageFileName, but omits BlankSetType and
 * the activation and scanning dates.
 */
using ExamManagement.Application.Contracts.Enums;
using Scheduler.Core.Enums;

namespace ExamManagement.Application.Contracts.Models;

public class ExamModuleGridItem
{
    public int Id { get; set; }

    public string? InternetPackageFileName { get; set; }

    public DateTime ExamDate { get; set; }

    public int SubjectCode { get; set; }

    public string? SubjectName { get; set; }

    public int? AuditoriumCode { get; set; }

    public string? ModuleName { get; set; }

    public bool IsReserve { get; set; }

    public bool IsOvz { get; set; }

    public ModuleType ModuleType { get; set; }

    public ExamState ExamState { get; set; }

    public string ExamStateName { get; set; } = null!;

    public SubjectType SubjectType { get; set; }
}
