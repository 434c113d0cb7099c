/*
 * Shared test-forms repository whose HasTestForms is true only for the Sgia module; file saving
 * and logging pass through to the base.
 */
using ExamManagement.Domain.Shared.Enums;
using Microsoft.Extensions.Logging;
using Shared.Application.Contracts.Services;
using Shared.Domain.Contracts;

namespace Scan.Domain.Ege.Services.TestForms;

internal class TestFormsRepository(IFileSaver fileSaver, ILogger<TestFormsRepository> logger)
    : Domain.Services.TestFormsRepository(fileSaver, logger)
{
    public override bool HasTestForms(ModuleType moduleType)
    {
        return moduleType == ModuleType.Sgia;
    }
}
