/*
 * Reports that no module type has test forms, while the constructor only forwards its logger to
 * the shared repository.
 */
using ExamManagement.Domain.Shared.Enums;
using Microsoft.Extensions.Logging;
using Scan.Domain.Services;
using Scan.Domain.Shared.Contracts.TestForms;

namespace Scan.Domain.Egkr.Dramerix.Services.TestForms
{
    internal class TestFormsRepository : Domain.Services.TestFormsRepository
    {

        public TestFormsRepository(ILogger<TestFormsRepository> logger) : base(logger)
        {
        }

        public override bool HasTestForms(ModuleType moduleType)
        {
            return false;
        }

    }
}
