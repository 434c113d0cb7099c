/*
 * Serves background melodies. One endpoint returns the melody names from the injected service. The
 * other fetches a melody by name and returns its bytes as an attachment labelled with the Ogg MIME
 * type.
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
public class BackgroundMelodyController : ControllerBase
{
    private readonly IBackgroundMelodyService _service;
    
    public BackgroundMelodyController(IBackgroundMelodyService service)
    {
        _service = service;
    }
    
    [HttpGet("list")]
    public List<string> GetList()
    {
        return _service.GetBackgroundMelodyListAsync();
    }
    
    [HttpGet("get")]
    [SwaggerResponse(StatusCodes.Status200OK, "Download a file.", typeof(FileContentResult))]
    public async Task<FileContentResult> GetBackgroundMelody(string fileName)
    {
        var melody = await _service.GetBackgroundMelodyAsync(fileName);

        // The plain filename gets a UTF-8 URL-encoded copy for clients that only read that
        // parameter, while FileNameStar keeps the raw name for the extended filename* form.
        var contentDisposition = new ContentDispositionHeaderValue("attachment")
        {
            FileName = HttpUtility.UrlEncode(melody.Name, System.Text.Encoding.UTF8),
            FileNameStar = melody.Name
        };
        Response.Headers[HeaderNames.ContentDisposition] = contentDisposition.ToString();

        return new FileContentResult(melody.Data, MimeTypeMap.GetMimeType(".ogg")) 
        { 
            FileDownloadName = melody.Name
        };
    }
}
