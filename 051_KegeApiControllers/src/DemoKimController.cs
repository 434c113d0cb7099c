using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Models.Kim;
using Kege.Application.Contracts.Services;
using Microsoft.AspNetCore.Mvc;
using MimeTypes;
using Swashbuckle.AspNetCore.Annotations;

namespace KegeApi.Controllers;

[Route("api/[controller]")]
[ApiController]
public class DemoKimController : ControllerBase
{
    private readonly IDemoKimService _service;
    public DemoKimController(IDemoKimService service)
    {
            _service = service;
    }
        
    /// <summary>
    /// Загружает демонстрационный КИМ и создает папку для инструментов
    /// </summary>
    /// <param name="examModuleId"> Номер компьютера</param>
    [HttpPost("createDemoKim")]
    [SwaggerResponse(200, "KegeKimInfo", typeof(KegeKimInfo))]
    public async Task<IActionResult> CreateDemoKim(int examModuleId)
    {
        try
        {
            var response = await _service.CreateDemoKim(examModuleId);
            return Ok(response);
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Удаляет демонстрационный КИМ и очищает информацию о задачах и ответах
    /// </summary>
    /// <param name="kegeKimId"> Идентификатор загруженого КИМа</param> 
    [HttpDelete("deleteDemoKim")]
    public async Task<IActionResult> DeleteDemoKim(Guid kegeKimId)
    {
        try
        {
            await _service.DeleteDemoKim(kegeKimId);
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Получает структуру КИМа
    /// </summary>
    /// <param name="kegeKimId">Идентификатор загруженого Кима</param>
    [HttpGet("getKimStructure")]
    [SwaggerResponse(200, "KegeKimStructure",typeof(KegeKimStructure))]
    public async Task<IActionResult> GetKimStructure(Guid kegeKimId)
    {
        try
        {
            var response = await _service.GetKimStructure(kegeKimId);
            return Ok(response);
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Ищет в папке с КИМом файл КИМа в pdf и возвращает его.
    /// </summary>
    /// <param name="kimNumber">Номер КИМа</param>
    [HttpGet("getKimPdf")]
    [SwaggerResponse(200, "download a file", typeof(FileContentResult))]
    public async Task<IActionResult> GetKimPdf(string kimNumber, bool isOvz)
    {
        var pdfFile = await _service.GetKimPdf(kimNumber, isOvz);

        if (pdfFile == null)
            return NoContent();

        var result = new FileContentResult(pdfFile.Data, MimeTypeMap.GetMimeType(".pdf"))
        {
            FileDownloadName = "kim.pdf"
        };
        return result;
    }

    /// <summary>
    /// Скачивает файл доп. материала
    /// </summary>
    /// <param name="examModuleId">Номер компьютера</param>
    /// <param name="fileName">Имя файла доп. материала</param>
    /// <param name="file">Имя файла в содержимом КИМа</param>
    /// <param name="fileHash">Хэш файла доп. материала</param>
    [HttpGet("getKimAttachment")]
    [SwaggerResponse(200, "download a file")]
    public async Task<IActionResult> GetKimAttachment(int examModuleId, string fileName, string file, string fileHash)
    {
        try
        {
            await _service.DownloadAttachment(examModuleId, fileName, file, fileHash);
            return Ok();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Возвращает коллекцию задач, их номера, коды, макс. баллы для КИМа по идентификатору
    /// </summary>
    [HttpGet("getTasksByKimId")]
    [SwaggerResponse(200, "List", typeof(List<KegeTaskStructure>))]
    public async Task<IActionResult> GetTasksByKimId(Guid kegeKimId)
    {
        try
        {
            var response = await _service.GetTasksByKimId(kegeKimId);
            return Ok(response);
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Удаляет рабочую папку
    /// </summary>
    /// <param name="examModuleId">номер компьютера</param>
    [HttpDelete("deleteWorkingDirectory")]
    public async Task<IActionResult> DeleteWorkingDirectory(int examModuleId)
    {
        try
        {
            await _service.DeleteWorkingDirectory(examModuleId);
            return NoContent();
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }
}
