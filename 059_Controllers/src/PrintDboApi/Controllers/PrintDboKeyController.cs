/*
 * Returns the current key, forwards a caller-given key file name for upload and runs the service's
 * clean step, each through the injected IDbo2KeyService. Get and Upload turn any exception into a
 * 400 carrying its message. Clean has no handler.
 */
using Microsoft.AspNetCore.Mvc;
using PrintDbo.Application.Contracts.Models;
using PrintDbo.Application.Contracts.Services;
using Swashbuckle.AspNetCore.Annotations;

namespace PrintDboApi.Controllers;

[Route("api/[controller]")]
[ApiController]
public class PrintDboKeyController : Controller
{
  private readonly IDbo2KeyService _service;

  public PrintDboKeyController(IDbo2KeyService service)
  {
    _service = service;
  }

  [HttpGet("get")]
  [SwaggerResponse(200, "Dbo2Key", typeof(Dbo2Key))]
  public async Task<IActionResult> Get()
  {
    try
    {
      var result = await _service.GetKeyAsync();
      return Ok(result);
    }
    catch (Exception e)
    {
      return BadRequest(e.Message);
    }
  }

  /// <summary>
  /// Only a file name string is received, bound from the query string; no file content is posted to
  /// this action.
  /// </summary>
  [HttpPost("upload")]
  [SwaggerResponse(200, "UploadKeyResult", typeof(UploadKeyResult))]
  public async Task<IActionResult> Upload(string keyFileName)
  {
    try
    {
      var result = await _service.UploadAsync(keyFileName);
      return Ok(result);
    }
    catch (Exception e)
    {
      return BadRequest(e.Message);
    }
  }

  [HttpDelete("clean")]
  public async Task Clean() => await _service.CleanAsync();
}
