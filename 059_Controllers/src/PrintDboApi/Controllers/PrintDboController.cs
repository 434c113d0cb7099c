/*
 * Exposes IPrintService over HTTP under api/PrintDbo. Clients can render a request to a PDF
 * download, list print requests, submit a print job and confirm a request's status by id. Each
 * action forwards directly to the injected service. Every action except the listing catches any
 * exception and answers 400 with the exception's message.
 */
using Microsoft.AspNetCore.Mvc;
using MimeTypes;
using PrintDbo.Application.Contracts.Enums;
using PrintDbo.Application.Contracts.Models;
using PrintDbo.Application.Contracts.Services;
using Swashbuckle.AspNetCore.Annotations;

namespace PrintDboApi.Controllers;

[Route("api/[controller]")]
[ApiController]
public class PrintDboController : Controller
{
    private readonly IPrintService _service;

    public PrintDboController(IPrintService service)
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
            // The MIME type is looked up from the .pdf extension. The fixed FileDownloadName marks
            // the response as an attachment, so the bytes are offered for saving rather than shown
            // inline.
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
    
    [HttpGet("getPrintRequests")]
    public async Task<List<Dbo2PrintRequest>> GetPrintRequests()
    {
        // This action has no try/catch, so a service failure goes to the framework's default error
        // handling instead of becoming a 400.
        var result = await _service.GetPrintRequestsAsync();
        return result;
    }
    
    [HttpPost("print")]
    [SwaggerResponse(200, "Dbo2PrintRequest", typeof(Dbo2PrintRequest))]
    public async Task<IActionResult> Print(PrintRequest printRequest)
    {
        try
        {
            var result = await _service.PrintAsync(printRequest);
            return Ok(result);
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }
    
    /// <summary>
    /// Under ApiController, the simple parameters id and status are bound from the query string,
    /// not the request body.
    /// </summary>
    [HttpPost("confirm")]
    [SwaggerResponse(200, "Dbo2PrintRequest", typeof(Dbo2PrintRequest))]
    public async Task<IActionResult> Confirm(int id, PrintStatus status)
    {
        try
        {
            await _service.ConfirmPrintRequestAsync(id, status);
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }
}
