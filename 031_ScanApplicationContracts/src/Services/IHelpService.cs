/*
 * Returns help text for a scan auditorium exam.
 */
namespace Scan.Application.Contracts.Services;

public interface IHelpService
{
    Task<string> GetHelpAsync(int scanAuditoriumExamId);
}
