/*
 * Exposes report actions that each forward an exam module id, plus an end-exam reason or a target
 * path where given, to one report service call, returning an empty 200 on success and 400 with the
 * exception message on any failure. The class derives from Controller rather than ControllerBase,
 * which adds view support these actions do not call on.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Shared.Application.Contracts.Enums;
using Voice.Application.Contracts.Services;

namespace VoiceApi.Controllers;

[Route( "api/[controller]" )]
[ApiController]
public class VoiceReportsController : Controller
{
    private readonly IReportService _service;

    public VoiceReportsController( IReportService service )
    {
        _service = service;
    }

    // Печать Протокола о проведении экзамена
    [HttpPost( "printProtoco0103" )]
    public async Task<IActionResult> PrintProtocol0101( int examModuleId )
    {
        // Only a status is returned; whatever the service prints or produces is not sent back in
        // the response.
        try
        {
            await _service.PrintProtocol0103Async( examModuleId );
            return Ok();
        }
        catch( Exception e )
        {
            return BadRequest( e.Message );
        }
    }

    // Сохранить Протокол о проведении экзамена
    [HttpPost( "saveProtoco0103" )]
    public async Task<IActionResult> SaveProtocol0101(int examModuleId, string path )
    {
        try
        {
            // path is a query string forwarded without checks; where and whether a file is written
            // is decided by the service, and any failure comes back as 400 with its message.
            await _service.SaveProtocol0103Async( examModuleId, path );
            return Ok();
        }
        catch( Exception e )
        {
            return BadRequest( e.Message );
        }
    }

    // Печать протокола завершения экзамена
    [HttpPost( "printProtocol" )]
    public async Task<IActionResult> PrintProtocol( int examModuleId, EndExamReason endExamReason )
    {
        try
        {
            // endExamReason is bound from the query; a name that matches no enum member fails
            // binding and yields 400 before the service runs.
            await _service.PrintEndExamProtocolAsync( examModuleId, endExamReason );
            return Ok();
        }
        catch( Exception e )
        {
            return BadRequest( e.Message );
        }
    }

    // Сохранение протокола завершения экзамена
    [HttpPost( "saveProtocol" )]
    public async Task<IActionResult> SaveProtocol( int examModuleId, EndExamReason endExamReason, string path )
    {
        try
        {
            // Same reason binding as the print action, with the target path forwarded unchanged.
            await _service.SaveEndExamProtocolAsync( examModuleId, endExamReason, path );
            return Ok();
        }
        catch( Exception e )
        {
            return BadRequest( e.Message );
        }
    }
    
    // Сохранение Акта готовности
    [HttpPost( "saveTechReadyAct" )]
    public async Task<IActionResult> SaveTechReadyAct( int examModuleId,  string path )
    {
        try
        {
            await _service.SaveTechReadyActAsync( examModuleId, path );
            return Ok();
        }
        catch( Exception e )
        {
            return BadRequest( e.Message );
        }
    }

    // Сохранение журнала
    [HttpPost( "saveJournal" )]
    public async Task<IActionResult> SaveJournal( int examModuleId,  string path )
    {
        try
        {
            await _service.SaveJournalAsync( examModuleId, path );
            return Ok();
        }
        catch( Exception e )
        {
            return BadRequest( e.Message );
        }
    }
}
