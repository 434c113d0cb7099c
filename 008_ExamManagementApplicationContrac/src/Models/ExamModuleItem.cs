/*
 * Selectable module-type option with allowed and selected flags.
 */
using ExamManagement.Application.Contracts.Enums;
using Kim.Extension;

namespace ExamManagement.Application.Contracts.Models;

public class ExamModuleItem
{
    /// <summary>
    /// Recomputed from ModuleType on each read through the GetDescription extension, so it has no
    /// setter.
    /// </summary>
    public string Name => ModuleType.GetDescription(", ");

    public ModuleType ModuleType { get; set; }

    public bool IsAllowed { get; set; }

    public bool Selected { get; set; }
}
