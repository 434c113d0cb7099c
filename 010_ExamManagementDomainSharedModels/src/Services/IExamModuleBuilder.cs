/*
 * Contract building an ExamModuleCollection from a subject code.
 */
using ExamManagement.Domain.Shared.Models;

namespace ExamManagement.Domain.Shared.Services
{
    public interface IExamModuleBuilder
    {
        ExamModuleCollection BuildExamModules(int subjectCode);
    }
}
