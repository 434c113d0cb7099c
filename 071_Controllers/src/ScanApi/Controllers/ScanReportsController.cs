/*
 * Exposes HTTP endpoints that ask the injected report service to save a report to a given path, or
 * to print it, for an exam module, plus a GET that tells whether printing is possible. Each save
 * or print action hands its arguments straight to one service call. It maps success to 200 OK and
 * any exception to 400 Bad Request whose body is the exception message. The combined saveProtocol
 * and printProtocol actions pick between the 15 and 1501 service calls by the end-of-exam reason.
 * The controller holds no state beyond its two injected dependencies.
 */
using Microsoft.AspNetCore.Mvc;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Shared.Application.Contracts.Enums;

namespace ScanApi.Controllers;

/// <summary>
/// The [controller] token resolves to ScanReports, so every action is reached under
/// api/ScanReports/ followed by its own route segment.
/// </summary>
[Route("api/[controller]")]
[ApiController]
public class ScanReportsController : ControllerBase
{
    private readonly ILogger<ScanReportsController> _logger;
    private readonly IReportService _service;

    public ScanReportsController(
        ILogger<ScanReportsController> logger,
        IReportService service)
    {
        _logger = logger;
        _service = service;
    }
    
    [HttpPost("saveProtoco0102")]
    public async Task<IActionResult> SaveProtocol0102(int examModuleId, string path)
    {
        try
        {
            await _service.SaveProtocol0102Async(examModuleId, path);
            return Ok();
        }
        catch (Exception e)
        {
            // Only this action logs the exception. The caller gets just the message text, while
            // the full exception goes to the log.
            _logger.LogError(e, "Ошибка формирования акта тех.готовности.");
            return BadRequest(e.Message);
        }
    }

    [HttpPost("saveTechReadyAct")]
    public async Task<IActionResult> SaveTechReadyAct(int examModuleId, string path)
    {
        try
        {
            await _service.SaveTechReadyActAsync(examModuleId, path);
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }

    [HttpPost("saveJournal")]
    public async Task<IActionResult> SaveJournal(int examModuleId, string path)
    {
        try
        {
            await _service.SaveJournalAsync(examModuleId, path);
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }
    
    [HttpPost("saveProtocol")]
    public async Task<IActionResult> SaveProtocol15(int examModuleId, EndExamReason endExamReason, string path)
    {
        try
        {
            // A Success reason is routed to the 15 protocol call, which takes no reason. Every
            // other reason is passed through to the 1501 call.
            if (endExamReason == EndExamReason.Success)
            {
                await _service.SaveProtocol15Async(examModuleId, path);
            }
            else
            {
                await _service.SaveProtocol1501Async(examModuleId, endExamReason, path);
            }
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }
    
    /// <summary>
    /// Does the same save as the Success branch of saveProtocol, but without an end reason. It
    /// shares its method name with the action above and is told apart only by its route.
    /// </summary>
    [HttpPost("saveProtocol15")]
    public async Task<IActionResult> SaveProtocol15(int examModuleId, string path)
    {
        try
        {
            await _service.SaveProtocol15Async(examModuleId, path);
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }
    
    [HttpPost("saveProtocol1501")]
    public async Task<IActionResult> SaveProtocol1501(int examModuleId, EndExamReason endExamReason, string path)
    {
        try
        {
            await _service.SaveProtocol1501Async(examModuleId, endExamReason, path);
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }
    
    [HttpPost("saveNotificationReport")]
    public async Task<IActionResult> SaveNotificationReport(int examModuleId, [FromBody] List<NotificationList> notifications, string path)
    {
        try
        {
            await _service.SaveNotificationReportAsync(examModuleId, notifications, path);
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }
    
    /// <summary>
    /// Print actions take no path, so the service is given only the exam module and, where needed,
    /// the end reason.
    /// </summary>
    [HttpPost("printProtocol0102")]
    public async Task<IActionResult> PrintProtocol0102(int examModuleId)
    {
        try
        {
            await _service.PrintProtocol0102Async(examModuleId);
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }
    
    [HttpPost("printProtocol")]
    public async Task<IActionResult> PrintProtocol(int examModuleId, EndExamReason endExamReason)
    {
        try
        {
            // Same Success-versus-other split as saveProtocol, applied to printing.
            if (endExamReason == EndExamReason.Success)
            {
                await _service.PrintProtocol15Async(examModuleId);
            }
            else
            {
                await _service.PrintProtocol1501Async(examModuleId, endExamReason);
            }
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }
    
    [HttpPost("printProtocol15")]
    public async Task<IActionResult> PrintProtocol15(int examModuleId)
    {
        try
        {
            await _service.PrintProtocol15Async(examModuleId);
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }
    
    [HttpPost("printProtocol1501")]
    public async Task<IActionResult> PrintProtocol1501(int examModuleId, EndExamReason endExamReason)
    {
        try
        {
            await _service.PrintProtocol1501Async(examModuleId, endExamReason);
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }
    
    [HttpGet("canPrint")]
    public async Task<bool> CanPrint()
    {
        // This action has no try/catch, so a service exception is not turned into a 400 and
        // propagates to the ASP.NET Core pipeline. On success the boolean itself is serialized as
        // the response body.
        var canPrint = await _service.CanPrintAsync();
        
        return canPrint;
    }
}
