/*
 * Asynchronously fetches help text for a blank-set type and module, optionally the staff variant.
 */
namespace Scan.Domain.Shared.Contracts.Helps;

using ExamManagement.Domain.Shared.Enums;
using Scheduler.Core.Enums;

public interface IHelpResourceService
{
    Task<string> GetHelpResourceAsync(BlankSetType blankSetType, ModuleType module, bool isStaff = false);
}
