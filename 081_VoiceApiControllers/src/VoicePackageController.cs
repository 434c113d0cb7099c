/*
 * Wraps the package service. Check and Pack return the service's result as a 200, or an
 * exception's message as a 400. The actions that list and delete old export files call the service
 * directly without catching.
 */
using Microsoft.AspNetCore.Mvc;
using Voice.Application.Contracts.Models.Export;
using Voice.Application.Contracts.Services;
using Swashbuckle.AspNetCore.Annotations;

namespace VoiceApi.Controllers;

[Route("api/[controller]")]
[ApiController]
public class VoicePackageController : ControllerBase
{
    private readonly IPackageService _service;

    public VoicePackageController(IPackageService service)
    {
        _service = service;
    }
    
    [HttpPost("check")]
    [SwaggerResponse(StatusCodes.Status200OK, "List", typeof(List<CheckAnswersResult>))]
    public async Task<IActionResult> Check(int examModuleId, string path)
    {
        try
        {
            var results = await _service.CheckAsync(examModuleId, path);

            return Ok(results);
        }
        catch (Exception ex)
        {
            return BadRequest(ex.Message);
        }
    }

    [HttpPost("pack")]
    [SwaggerResponse(StatusCodes.Status200OK, "File", typeof(Shared.Application.Contracts.Models.File))]
    public async Task<IActionResult> Pack(int examModuleId, [FromBody]List<ExportPackageParams> packageParams, string targetPath)
    {
        try
        {
            var file = await _service.PackAsync(examModuleId, packageParams, targetPath);

            return Ok(file);
        }
        catch (Exception ex)
        {
            return BadRequest(ex.Message);
        }
    }

    [HttpGet("getOldExportFiles")]
    public async Task<List<ExportItem>> GetOldExportFiles(int examModuleId, string path)
    {
        var results = await _service.GetOldPackagesOrCoverDocsAsync(examModuleId, path);

        return results;
    }

    [HttpDelete("deleteOldExportFiles")]
    public void DeleteOldExportFiles(List<ExportItem> items)
    {
        _service.DeleteOldFiles(items);
    }
}
