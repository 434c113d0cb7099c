/*
 * Accepts POSTed scan requests, passes each to the injected scanning service, and answers 200 on
 * completion or 400 on failure.
 */
using Microsoft.AspNetCore.Mvc;
using Scan.Application.Contracts.Services;
using Scan.Application.Contracts.Models;

namespace ScanApi.Controllers;

/// <summary>
/// The controller token resolves to "Scanner", so the action is reached at api/Scanner/start.
/// </summary>
[Route("api/[controller]")]
[ApiController]
public class ScannerController : ControllerBase
{
    private readonly IScanningService _service;

    public ScannerController(IScanningService service)
    {
        _service = service;
    }

    [HttpPost("start")]
    public async Task<IActionResult> Start(StartScanRequest request)
    {
        try
        {
            await _service.StartScanAsync(request);
            return Ok();
        }
        catch (Exception ex)
        {
            // Any exception from the service becomes a 400 response carrying only its message
            // text.
            return BadRequest(ex.Message);
        }
    }
}
