using Kege.Application.Contracts.Services;
using Microsoft.AspNetCore.Mvc;
using Shared.Application.Contracts.Enums;

namespace KegeApi.Controllers;

[Route("api/[controller]")]
[ApiController]
public class KegeReportsController : ControllerBase
{
    private readonly IReportService _service;
    public KegeReportsController(IReportService service)
    {
            _service = service;
    }

    /// <summary>
    /// Сохраняет акт(файл) технической готовности
    /// </summary>
    /// <param name="examModuleId">номер компьютера</param>
    /// <param name="path">путь сохранения</param>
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

    /// <summary>
    /// Сохраняет протокол проведения экзамена в аудитории
    /// </summary>
    /// <param name="examModuleId">номер компьютера</param>
    /// <param name="path">путь сохранения</param>
    [HttpPost("saveProtoco0103")]
    public async Task<IActionResult> SaveProtocol0103(int examModuleId, string path)
    {
        try
        {
            await _service.SaveProtocol0103Async(examModuleId, path);
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Печатает протокол проведения экзамена в аудитории
    /// </summary>
    /// <param name="examModuleId">номер компьютера</param>
    [HttpPost("printProtoco0103")]
    public async Task<IActionResult> PrintProtocol0103(int examModuleId)
    {
        try
        {
            await _service.PrintProtocol0103Async(examModuleId);
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Сохраняет протокол внештатногго завершения экзамена
    /// </summary>
    /// <param name="examModuleId">Номер компьютера</param>
    /// <param name="endExamReason">Причина завершения экзамена</param>
    /// <param name="path">Путь сохранения</param>
    [HttpPost("saveEndExamProtocol")]
    public async Task<IActionResult> SaveEndExamProtocol(int examModuleId, EndExamReason endExamReason, string path)
    {
        try
        {
            await _service.SaveEndExamProtocolAsync(examModuleId, endExamReason, path);
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Печатает протокол внештатногго завершения экзамена
    /// </summary>
    /// <param name="examModuleId">Номер компьютера</param>
    /// <param name="endExamReason">Причина завершения экзамена</param>
    [HttpPost("printEndExamProtocol")]
    public async Task<IActionResult> PrintEndExamProtocol(int examModuleId, EndExamReason endExamReason)
    {
        try
        {
            await _service.PrintEndExamProtocolAsync(examModuleId, endExamReason);
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Сохраняет журнал проведения КЕГЭ в аудитории
    /// </summary>
    /// <param name="examModuleId">Номер компьютера</param>
    /// <param name="path">Путь сохрангения</param>
    /// <param name="finishType">Тип завершения экзамена</param>
    [HttpPost("saveJournal")]
    public async Task<IActionResult> SaveKegeJournal(int examModuleId, string path, int finishType)
    {
        try
        {
            await _service.SaveJournalAsync(examModuleId, path, finishType);

            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }
}
