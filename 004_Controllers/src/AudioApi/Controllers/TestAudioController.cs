/*
 * Serves the audio test over HTTP by passing each call to ITestAudioService: it reads and saves
 * AudioDevice settings, downloads a sample .ogg file and returns an integer about that file. Each
 * action awaits the service and returns its result unchanged, keeping no state between requests.
 */
using Audio.Application.Contracts.Models;
using Audio.Application.Contracts.Services;
using Audio.Domain.Shared.Entities;
using Microsoft.AspNetCore.Mvc;
using MimeTypes;
using Swashbuckle.AspNetCore.Annotations;

namespace AudioApi.Controllers;

[Route("api/[controller]")]
[ApiController]
public class TestAudioController : ControllerBase
{
    private readonly ITestAudioService _service;

    public TestAudioController(ITestAudioService service)
    {
        _service = service;
    }

    [HttpGet("get")]
    public async Task<AudioDevice> GetDevice()
    {
        var device = await _service.GetAudioDeviceAsync();
        return device;
    }

    [HttpGet("getOgg")]
    [SwaggerResponse(200, "Download a file.", typeof(FileContentResult))]
    public async Task<FileContentResult> GetAudio()
    {
        var file = await _service.GetAudioAsync();
        // The download name comes from the service result, while the MIME type is fixed by the
        // .ogg lookup.
        return new FileContentResult(file.File, MimeTypeMap.GetMimeType(".ogg"))
        {
            FileDownloadName = file.FileDownloadName
        };
    }

    [HttpGet("getOggInfo")]
    public async Task<int> GetAudioInfo()
    {
        var info = await _service.GetOggInfoAsync();
        return info;
    }

    [HttpPost("save")]
    public async Task SaveAudioDevice([FromBody] AudioDevice audioDevice)
    {
        await _service.SaveDeviceAsync(audioDevice);
    }
}
