/*
 * Get, save and delete endpoints keyed by exam module id that hand a VoiceTechKim to or from the
 * injected service and return its result unchanged, with no error mapping.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Voice.Application.Contracts.Models;
using Voice.Application.Contracts.Services;

namespace VoiceApi.Controllers;

[Route( "api/[controller]" )]
[ApiController]
public class VoiceTechKimController : ControllerBase
{
	private readonly IVoiceTechKimService _service;

	public VoiceTechKimController( IVoiceTechKimService service )
	{
		_service = service;
	}

	[HttpGet( "get" )]
	public async Task<VoiceTechKim> Get( int examModuleId )
	{
		var result = await _service.GetAsync( examModuleId );
		return result;
	}

	[HttpPost( "save" )]
	public async Task<VoiceTechKim> Save( VoiceTechKim voiceTechKim )
	{
		// The posted object is bound from the JSON body as a complex type under [ApiController],
		// and the object the service returns is echoed back.
		var result = await _service.SaveAsync( voiceTechKim );
		return result;
	}

	[HttpDelete( "delete" )]
	public async Task Delete( int examModuleId )
	{
		// Returns no body, so success is an empty 200.
		await _service.RemoveAsync( examModuleId );
	}
}
