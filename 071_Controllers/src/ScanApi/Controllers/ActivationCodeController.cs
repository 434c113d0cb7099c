/*
 * Exposes one GET endpoint that passes an exam module id, an auditorium exam id and an activation
 * code to the activation code service, and returns its boolean answer unchanged.
 */
using Microsoft.AspNetCore.Mvc;
using Scan.Application.Contracts.Services;

namespace ScanApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class ActivationCodeController : ControllerBase
    {
        private readonly IActivationCodeService _service;

        public ActivationCodeController(IActivationCodeService service)
        {
            _service = service;
        }

        [HttpGet("verify")]
        public async Task<bool> Verify(int examModuleId, int scanAuditoriumExamId, string activationCode)
        {
            return await _service.VerifyAsync(examModuleId, scanAuditoriumExamId, activationCode);
        }
    }
}
