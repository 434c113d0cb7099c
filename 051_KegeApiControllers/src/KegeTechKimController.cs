/*
 * Reads and saves a KegeTechKim per exam module by passing each call straight to
 * IKegeTechKimService and returning its result.
 */
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Services;

namespace KegeApi.Controllers;

[Route("api/[controller]")]
[ApiController]
public class KegeTechKimController : ControllerBase
{
    private readonly IKegeTechKimService _service;

    public KegeTechKimController(IKegeTechKimService service)
    {
        _service = service;
    }

    /// <summary>
    /// Unlike the other controllers here, there is no try/catch, so service exceptions propagate to
    /// the ASP.NET Core pipeline.
    /// </summary>
    [HttpGet("get")]
    public async Task<KegeTechKim> Get(int examModuleId)
    {
        var techKim = await _service.GetAsync(examModuleId);
        return techKim;
    }

    [HttpPost("save")]
    public async Task<KegeTechKim> Save(KegeTechKim voiceTechKim)
    {
        var techKim = await _service.SaveAsync(voiceTechKim);
        return techKim;
    }
}
