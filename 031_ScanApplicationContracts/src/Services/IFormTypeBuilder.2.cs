/*
 * Builds the list of form types for a blank set type and an auditorium code.
 */
using Scan.Application.Contracts.Models;
using Scheduler.Core.Enums;

namespace Scan.Application.Contracts.Services;

public interface IFormTypeBuilder
{
    List<FormType> GetFormTypes(BlankSetType blankSetType, int auditoriumCode);
}
