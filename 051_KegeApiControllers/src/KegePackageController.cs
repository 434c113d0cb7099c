/*
 * Exposes the export-package steps of the injected service as HTTP endpoints under
 * api/KegePackage: checking answers for a computer and path, packing files into a protected
 * package, and listing and deleting old export files. Each action only forwards its arguments and
 * returns the service result. Check and Pack turn any exception into a 400 carrying the exception
 * message. The old-file endpoints have no such handling and leave exceptions to the framework.
 */
using Kege.Application.Contracts.Models.Export;
using Kege.Application.Contracts.Services;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace KegeApi.Controllers;

[Route("api/[controller]")]
[ApiController]
public class KegePackageController : ControllerBase
{
    private readonly IPackageService _service;
    public KegePackageController(IPackageService service)
    {
            _service = service;
    }

    /// <summary>
    /// Проверет ответы для выгрузки 
    /// </summary>
    /// <param name="examModuleId">номер компьютера</param>
    [HttpPost("check")]
    [SwaggerResponse(200, "List", typeof(List<KegeCheckAnswersResult>))]
    public async Task<IActionResult> Check(int examModuleId, string path)
    {
        try
        {
            var result = await _service.CheckAsync(examModuleId, path);
            return Ok(result);
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Упаковывает файлы в защищенном виде
    /// </summary>
    /// <param name="examModuleId">номер компьютера</param>
    /// <param name="packageParams">параметры упаковки</param>
    /// <param name="targetPath">Путь сохранения</param>
    [HttpPost("pack")]
    [SwaggerResponse(200, "File", typeof(Shared.Application.Contracts.Models.File))]
    public async Task<IActionResult> Pack(int examModuleId, [FromBody] List<KegeExportPackageParams> packageParams, string targetPath)
    {
        try
        {
            // packageParams is read from the JSON body, while examModuleId and targetPath bind
            // from the query string.
            var result = await _service.PackAsync(examModuleId, packageParams, targetPath);
            return Ok(result);
        }
        catch (Exception e)
        {
            return BadRequest(e.Message);
        }
    }

    /// <summary>
    /// Возвращает старые файлы для выгрузки
    /// </summary>
    [HttpGet("getOldFiles")]
    public async Task<List<KegeExportItem>> GetOldExportFiles(int examModuleId, string path)
    {
        var result = await _service.GetOldExportFiles(examModuleId, path);
        return result;
    }

    /// <summary>
    /// Удаляет старые файлы
    /// </summary>
    [HttpDelete("deleteOldFiles")]
    public void DeleteOldExportFiles(List<KegeExportItem> items)
    {
        // Under [ApiController], this complex list parameter is inferred to bind from the request
        // body, so a DELETE here must carry a JSON body.
        _service.DeleteOldExportFiles(items);
    }
}
