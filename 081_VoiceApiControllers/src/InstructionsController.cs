/*
 * Returns a PDF instruction chosen by subject code, the isOvz flag and a theme. The lookup is left
 * to the injected instruction service, and its outcomes are mapped to HTTP results.
 */
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using Voice.Application.Contracts.Services;
using Voice.Domain.Shared.Enums;
using MimeTypes;

namespace VoiceApi.Controllers;

[Route("api/[controller]")]
[ApiController]
public class InstructionsController : ControllerBase
{
    private readonly IInstructionService _service;

    public InstructionsController(IInstructionService service)
    {
        _service = service;
    }
    
    [HttpGet("get")]
    [SwaggerResponse(StatusCodes.Status200OK, "Download a file.", typeof(FileContentResult))]
    public async Task<IActionResult> Get(int subjectCode, bool isOvz, InstructionTheme theme = InstructionTheme.Default)
    {
        try 
        {
            var instruction = await _service.GetInstructionAsync(subjectCode, isOvz, theme);

            // A null from the service gives 204 instead of an empty PDF.
            if (instruction == null)
            {
                return NoContent();
            }

            return new FileContentResult(instruction, MimeTypeMap.GetMimeType(".pdf")) 
            { 
                FileDownloadName = "instruction.pdf" 
            };
        }
        catch (Exception ex) 
        { 
            // Any failure becomes a 400 whose body is only the exception message.
            return BadRequest(ex.Message);
        }
    }
}
