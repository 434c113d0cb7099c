using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Services;
using Microsoft.AspNetCore.Mvc;

namespace KegeApi.Controllers;

[Route("api/[controller]")]
[ApiController]
public class KegeExportController : ControllerBase
{
    private readonly IExportService _service;
    public KegeExportController(IExportService service)
    {
            _service = service;
    }

    /// <summary>
    /// Получает список экзаменуемых с ответами
    /// </summary>
    [HttpGet("getList")]
    public async Task<List<KegeExamExportItem>> GetList(int examModuleId)
    {
        var response = await _service.GetListAsync(examModuleId);
        return response;
    }

    /// <summary>
    /// Сохраняет файл с ответами в зашифрованном виде
    /// </summary>
    [HttpGet("saveAnswers")]
    public async Task<IActionResult> SaveAnswers(int examModuleId, string drivePath)
    {
        try
        {
            await _service.SaveToEncryptFile(examModuleId, drivePath);
            return Ok();
        }
        catch (Exception ex)
        {
            return BadRequest(ex.Message);
        }
    }

    /// <summary>
    /// Проверяет была ли работа с рабочими файлами
    /// </summary>
    /// <param name="examModuleId">Номер компьютера</param>
    [HttpGet("isUsed")]
    public async Task<bool> IsUsed(int examModuleId)
    {
        var response = await _service.IsUsedAsync(examModuleId);
        return response;
    }
}
