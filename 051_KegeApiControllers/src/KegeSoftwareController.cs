/*
 * Exposes software-registration operations under api/KegeSoftware by forwarding each request to
 * the injected IKegeSoftware service and returning its result as 200. All four actions share the
 * same error pattern: any exception the service throws is caught and turned into a 400 whose body
 * is just the exception message. The actions share no state beyond the service, so they can be
 * called in any order.
 */
using Kege.Application.Contracts.Services;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Models.Software;

namespace KegeApi.Controllers;

[Route("api/[controller]")]
[ApiController]
public class KegeSoftwareController : ControllerBase
{
    private readonly IKegeSoftware _service;


    public KegeSoftwareController(IKegeSoftware service)
    {
        _service = service;
    }

    /// <summary>
    /// The route name differs from the C# method name; clients call getRegisteredSoftware, so
    /// renaming FindKim does not change the URL.
    /// </summary>
    [HttpGet("getRegisteredSoftware")]
    [SwaggerResponse(StatusCodes.Status200OK, nameof(RegisteredSoftwareDto), typeof(RegisteredSoftwareDto))]
    public async Task<IActionResult> FindKim()
    {
        try
        {
            var response = await _service.GetRegisteredSoftware();
            return Ok(response);
        }
        catch (Exception ex)
        {
            // Only ex.Message reaches the client, so callers cannot tell a bad request from a
            // server-side failure.
            return BadRequest(ex.Message);
        }
    }

    [HttpGet("getSoftwareSettings")]
    [SwaggerResponse(StatusCodes.Status200OK, nameof(SoftwareSettings), typeof(SoftwareSettings))]
    public IActionResult GetSoftwareSettings()
    {
        try
        {
            var response = _service.GetSoftwareSettings();
            return Ok(response);
        }
        catch (Exception ex)
        {
            return BadRequest(ex.Message);
        }
    }

    /// <summary>
    /// filePath is a simple type on a GET action, so it binds from the query string and is passed
    /// to the service unchanged.
    /// </summary>
    [HttpGet("getSoftwareListFromFile")]
    [SwaggerResponse(StatusCodes.Status200OK, nameof(List<RegisteredSoftware>), typeof(List<RegisteredSoftware>))]
    public IActionResult GetSoftwareListFromFile(string filePath)
    {
        try
        {
            var response = _service.GetSoftwareListFromFile(filePath);
            return Ok(response);
        }
        catch (Exception ex)
        {
            return BadRequest(ex.Message);
        }
    }

    /// <summary>
    /// Under [ApiController] the list binds from the JSON request body, and success returns an
    /// empty 200.
    /// </summary>
    [HttpPost("saveRegisteredSoftware")]
    [SwaggerResponse(StatusCodes.Status200OK)]
    public async Task<IActionResult> SaveRegisteredSoftware(List<RegisteredSoftware> software)
    {
        try
        {
            await _service.SaveRegisteredSoftware(software);
            return Ok();
        }
        catch (Exception ex)
        {
            return BadRequest(ex.Message);
        }
    }
}
