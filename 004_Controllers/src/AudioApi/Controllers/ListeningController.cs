/*
 * Exposes exam-module audio over HTTP by passing each request to the injected IAudioService: it
 * checks whether listening is allowed, loads and unloads the module's audio, serves it as an .ogg
 * download and records playback events. The controller keeps no state besides the service and
 * enforces no order between these calls.
 */
using Audio.Application.Contracts.Models;
using Audio.Application.Contracts.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using MimeTypes;
using Swashbuckle.AspNetCore.Annotations;
using System.Text;
using System.Web;

namespace AudioApi.Controllers;

[Route("api/[controller]")]
[ApiController]
public class ListeningController : ControllerBase
{
    private readonly IAudioService _service;

    public ListeningController(IAudioService service)
    {
        _service = service;
    }

    [HttpGet("isListeningAllowed")]
    public async Task<bool> IsListeningAllowed(int examModuleId)
    {
        var result = await _service.IsListeningAllowedAsync(examModuleId);
        return result;
    }

    [HttpPost("loadAudioKim")]
    public async Task<IActionResult> LoadAudioKim(int examModuleId)
    {
        // Only loading is wrapped: any exception becomes a 400 response carrying its message,
        // while exceptions in the other actions propagate.
        try
        {
            await _service.LoadAudioKimAsync(examModuleId);
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// With a void action, the framework sends an empty success response once the service call
    /// returns.
    /// </summary>
    [HttpPost("unloadAudioKim")]
    public void UnloadAudioKim(int examModuleId)
    {
        _service.UnloadAudioKim(examModuleId);
    }

    [HttpGet("getOgg")]
    [SwaggerResponse(200, "Download a file.", typeof(FileContentResult))]
    public async Task<FileContentResult> GetAudio(int examModuleId)
    {
        var file = await _service.GetAudioAsync(examModuleId);
        // The header carries both a URL-encoded plain filename and a UTF-8 filename* with the raw
        // name, so clients that cannot read non-ASCII names still get a usable one; a space, for
        // example, becomes '+' in the plain form.
        var cd = new ContentDispositionHeaderValue("attachment")
        {
            FileName = HttpUtility.UrlEncode(file.Name, Encoding.UTF8),
            FileNameStar = file.Name
        };

        Response.Headers[HeaderNames.ContentDisposition] = cd.ToString();

        // The MIME type comes from the .ogg extension lookup, whatever extension file.Name has.
        return new FileContentResult(file.File, MimeTypeMap.GetMimeType(".ogg"))
        {
            FileDownloadName = file.Name
        };
    }

    /// <summary>
    /// Under ApiController, the complex PlaybackEventArgs parameter is bound from the request body.
    /// </summary>
    [HttpPost("registerPlaybackEvent")]
    public async Task RegisterPlaybackEvent(PlaybackEventArgs args)
    {
        await _service.RegisterPlaybackEventAsync(args);
    }
}
