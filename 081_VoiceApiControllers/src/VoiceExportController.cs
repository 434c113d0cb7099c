/*
 * Exposes the voice export service over HTTP. Every action is keyed by an exam module id, and most
 * also take a filesystem path from the query string. Export and TechExport return 200 on success
 * and turn any exception into a 400 carrying its message. The other actions pass the service's
 * results through as JSON and catch nothing.
 */
using Microsoft.AspNetCore.Mvc;
using Voice.Application.Contracts.Models;
using Voice.Application.Contracts.Services;
using Voice.Domain.Shared.Models.Export;

namespace VoiceApi.Controllers;

[Route("api/[controller]")]
[ApiController]
public class VoiceExportController : ControllerBase
{
    private readonly IVoiceExportService _exportService;

    public VoiceExportController(IVoiceExportService exportService)
    {
        _exportService = exportService;
    }

    [HttpGet("isUsed")]
    public async Task<bool> IsUsed(int examModuleId)
    {
        var result = await _exportService.IsUsedAsync(examModuleId);

        return result;
    }

    [HttpGet("getList")]
    public async Task<List<VoiceExamExportItem>> GetList(int examModuleId)
    {
        var items = await _exportService.GetListAsync(examModuleId);

        return items;
    }

    /// <summary>
    /// Both export actions return an empty 200 only after the awaited service call finishes without
    /// throwing, so a 200 means the export call completed.
    /// </summary>
    [HttpPost("export")]
    public async Task<IActionResult> Export(int examModuleId, string path)
    {
        try
        {
            await _exportService.ExportAsync(examModuleId, path);
            
            return Ok();
        }
        catch (Exception ex)
        {
            return BadRequest(ex.Message);
        }
    }

    [HttpPost("techExport")]
    public async Task<IActionResult> TechExport(int examModuleId, string path)
    {
        try
        {
            await _exportService.TechExportAsync(examModuleId, path);

            return Ok();
        }
        catch (Exception ex)
        {
            return BadRequest(ex.Message);
        }
    }

    [HttpGet("checkExistingAnswers")]
    public async Task<CheckRecordResult> CheckExistingAnswers(int examModuleId, string path)
    {
        // Returns the service's CheckRecordResult as JSON; VerifyAnswersIntegrity below has the
        // same shape.
        var result = await _exportService.CheckExistingAnswers(examModuleId, path);

        return result;
    }

    [HttpGet("verifyAnswersIntegrity")]
    public async Task<CheckRecordResult> VerifyAnswersIntegrity(int examModuleId, string path)
    {
        var result = await _exportService.VerifyAnswersIntegrity(examModuleId, path);

        return result;
    }
}
