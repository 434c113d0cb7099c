/*
 * Specialises the shared test-forms repository for OGE: only the ImportGia9 module reports having
 * test forms, and the logger is handed to the base class.
 */
using ExamManagement.Domain.Shared.Enums;
using Microsoft.Extensions.Logging;
using Scan.Domain.Services;

namespace Scan.Domain.Oge.Services.TestForms
{
    internal class TestFormsRepository : Domain.Services.TestFormsRepository
    {
        public TestFormsRepository(ILogger<TestFormsRepository> logger) : base(logger)
        {
        }

        public override bool HasTestForms(ModuleType moduleType)
        {
            return moduleType == ModuleType.ImportGia9;
        }
    }
}
