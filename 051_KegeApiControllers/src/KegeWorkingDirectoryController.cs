/*
 * Manages the working directory and the per-exam working directories through
 * IWorkingDirectoryService, returning the service results as 200 responses. Each action catches
 * any exception and returns it as a 400 carrying only the message. Exam-specific actions take
 * examModuleId from the query string; an omitted value binds to the int default of 0 rather than
 * failing validation.
 */
using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Services;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace KegeApi.Controllers;

[Route("api/[controller]")]
[ApiController]
public class KegeWorkingDirectoryController : ControllerBase
{
    private readonly IWorkingDirectoryService _service;

    public KegeWorkingDirectoryController(IWorkingDirectoryService service)
    {
        _service = service;
    }
    
    [HttpGet("getWorkingDirectory")]
    [SwaggerResponse(StatusCodes.Status200OK, nameof(PathResponse), typeof(PathResponse))]
    public async Task<IActionResult> GetWorkingDirectory()
    {
        try
        {
            var response = await _service.GetWorkingDirectoryAsync();
            return Ok(response);
        }
        catch (Exception ex)
        {
            return BadRequest(ex.Message);
        }
    }

    /// <summary>
    /// Creation is exposed as GET, so anything that issues GETs to this route triggers directory
    /// creation.
    /// </summary>
    [HttpGet("createWorkingDirectory")]
    [SwaggerResponse(StatusCodes.Status200OK, nameof(PathResponse), typeof(PathResponse))]
    public async Task<IActionResult> CreateWorkingDirectory()
    {
        try
        {
            var response = await _service.CreateWorkingDirectoryAsync();
            return Ok(response);
        }
        catch (Exception ex)
        {
            return BadRequest(ex.Message);
        }
    }
    
    [HttpDelete("deleteExamWorkingDirectory")]
    public async Task<IActionResult> DeleteExamWorkingDirectory(int examModuleId)
    {
        try
        {
            await _service.DeleteExamWorkingDirectoryAsync(examModuleId);
            // Success returns 204 with no body, unlike the other actions, which return 200 with
            // data.
            return NoContent();
        }
        catch (Exception ex)
        {
            return BadRequest(ex.Message);
        }
    }

    /// <summary>
    /// ActionResult&lt;bool&gt; lets the same action return the bool in a 200 or an error string in
    /// a 400.
    /// </summary>
    [HttpGet("isExamWorkingDirectoryExists")]
    public async Task<ActionResult<bool>> IsExamWorkingDirectoryExists(int examModuleId)
    {
        try
        {
            var response = await _service.IsExamWorkingDirectoryExistsAsync(examModuleId);
            return Ok(response);
        }
        catch (Exception ex)
        {
            return BadRequest(ex.Message);
        }
    }
}
