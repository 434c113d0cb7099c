/*
 * Exposes the recognition service over HTTP POST routes under api/Recognition. Each action passes
 * its JSON-bound argument to the injected IRecognitionService and returns that result unchanged,
 * with no handling of its own.
 */
using Microsoft.AspNetCore.Mvc;
using Recognition.Application.Contracts.Models;
using Recognition.Application.Contracts.Services;

namespace RecognitionServer.Controllers;

/// <summary>
/// The routes that RecognitionApi.RecognitionService calls, each handed to IRecognitionService.
/// </summary>
[Route("api/[controller]")]
[ApiController]
public class RecognitionController : ControllerBase
{
    private readonly IRecognitionService _service;

    public RecognitionController(IRecognitionService service)
    {
        _service = service;
    }

    [HttpPost("init")]
    public IActionResult Init()
    {
        // An empty 200 is returned only after InitModule completes; an exception from it reaches
        // the framework instead.
        _service.InitModule();
        return Ok();
    }

    [HttpPost("templateName")]
    public Task<RecognitionTemplate> GetTemplateName(RecognitionArgs args) => _service.GetTemplateNameAsync(args);

    [HttpPost("recognize")]
    public Task<RecognitionResult> Recognize(RecognitionInput input) => _service.RecognizeAsync(input);

    [HttpPost("reRecognize")]
    public Task<RecognitionResult> ReRecognize(RecognitionInput input) => _service.ReRecognizeAsync(input);

    /// <summary>
    /// The binarized image is returned as bytes, which the JSON formatter writes as a base64
    /// string.
    /// </summary>
    [HttpPost("binarize")]
    public byte[] Binarize(RecognitionInput input) => _service.Binarize(input);
}
