using ExamManagement.Domain.Shared.Enums;
using ExamManagement.Domain.Shared.Models;
using ExamManagement.Domain.Shared.Options;
using ExamManagement.Domain.Shared.Services;

namespace ExamManagement.Domain.Ege.Services
{
    public class ChecklistBuilder : IChecklistBuilder
    {
    }
}
