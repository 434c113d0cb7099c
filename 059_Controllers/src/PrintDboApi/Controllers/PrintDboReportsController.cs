/*
 * Exposes one POST action, saveAct. It passes a caller-supplied path to
 * IReportService.SaveActAsync and answers 200 with no body on success, or 400 with the exception
 * message on any failure.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace PrintDboApi.Controllers;

using PrintDbo.Application.Contracts.Services;

[Route("api/[controller]")]
[ApiController]
public class PrintDboReportsController : ControllerBase
{
  private readonly IReportService _service;

  public PrintDboReportsController(IReportService service)
  {
    _service = service;
  }

  [HttpPost("saveAct")]
  public async Task<IActionResult> SaveAct(string path)
  {
    try
    {
      await _service.SaveActAsync(path);

      return Ok();
    }
    catch (Exception e)
    {
      return BadRequest(e.Message);
    }
  }
}
