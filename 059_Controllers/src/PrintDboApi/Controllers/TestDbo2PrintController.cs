/*
 * Offers the same PDF download and print actions as PrintDboController, under api/TestDbo2Print,
 * but backed by ITestPrintService. Get returns the generated bytes as dbo2_test.pdf. Any exception
 * in either action becomes a 400 with its message.
 */
using Microsoft.AspNetCore.Mvc;
using MimeTypes;
using PrintDbo.Application.Contracts.Models;
using PrintDbo.Application.Contracts.Services;
using Swashbuckle.AspNetCore.Annotations;

namespace PrintDboApi.Controllers;

[Route("api/[controller]")]
[ApiController]
public class TestDbo2PrintController : ControllerBase
{
    private readonly ITestPrintService _service;

    public TestDbo2PrintController(ITestPrintService service)
    {
        _service = service;
    }

    [HttpPost("get")]
    [SwaggerResponse(200, "Download a file.", typeof(FileContentResult))]
    public async Task<IActionResult> Get(PrintRequest printRequest)
    {
        try
        {
            var pdf = await _service.GeneratePdfAsync(printRequest);
            return new FileContentResult(pdf, MimeTypeMap.GetMimeType(".pdf"))
            {
                FileDownloadName = "dbo2_test.pdf",
            };
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }

    [HttpPost("print")]
    public async Task<IActionResult> Print(PrintRequest printRequest)
    {
        try
        {
            // Any result of PrintAsync is not passed back. The caller sees only an empty 200 or
            // the error text.
            await _service.PrintAsync(printRequest);
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }
}
