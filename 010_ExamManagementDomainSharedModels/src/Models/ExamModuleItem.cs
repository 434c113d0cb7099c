/*
 * Pairs a ModuleType with an IsAllowed flag.
 */
using ExamManagement.Domain.Shared.Enums;

namespace ExamManagement.Domain.Shared.Models
{
    public class ExamModuleItem
    {
        public ModuleType ModuleType { get; set; }
        public bool IsAllowed { get; set; }
    }
}
