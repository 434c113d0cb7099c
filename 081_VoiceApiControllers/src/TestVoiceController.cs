/*
 * Returns the test voice recording from the injected service as an attachment labelled with the
 * Ogg MIME type, or 204 when there is none.
 */
using System.Web;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using Voice.Application.Contracts.Services;
using Microsoft.Net.Http.Headers;
using MimeTypes;

namespace VoiceApi.Controllers;

[Route("api/[controller]")]
[ApiController]
public class TestVoiceController : ControllerBase
{
    private readonly ITestVoiceService _service;

    public TestVoiceController(ITestVoiceService service)
    {
        _service = service;
    }
    
    [HttpGet("get")]
    [SwaggerResponse(StatusCodes.Status200OK, "Download a file.", typeof(FileContentResult))]
    public async Task<IActionResult> Get()
    {
        var voiceRecord = await _service.GetAsync();

        if (voiceRecord == null)
        {
            return NoContent();
        }

        // The URL-encoded filename serves clients that read only the plain parameter, while
        // FileNameStar carries the unencoded name so that names with non-ASCII letters survive.
        var contentDisposition = new ContentDispositionHeaderValue("attachment")
        {
            FileName = HttpUtility.UrlEncode(voiceRecord.Name, System.Text.Encoding.UTF8),
            FileNameStar = voiceRecord.Name
        };
        Response.Headers[HeaderNames.ContentDisposition] = contentDisposition.ToString();

        // The content type is fixed to Ogg whatever the record's name is.
        return new FileContentResult(voiceRecord.Data, MimeTypeMap.GetMimeType(".ogg")) 
        { 
            FileDownloadName = voiceRecord.Name
        };
    }
}
