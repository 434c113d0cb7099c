/*
 * Answers a GET with a bare boolean taken straight from the injected checker's CompletedAsync for
 * the given exam module; nothing is caught, so a checker exception reaches the framework's
 * exception handling.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Voice.Application.Contracts.Services.Preparation;

namespace VoiceApi.Controllers.Preparation;

[Route("api/[controller]")]
[ApiController]
public class CheckerVoiceTechKimController : ControllerBase
{
	private readonly IVoiceTechKimChecker _checker;

	public CheckerVoiceTechKimController( IVoiceTechKimChecker checker )
	{
		_checker = checker;
	}

	[HttpGet( "get" )]
	public async Task<bool> GetState( int examModuleId )
	{
		var result = await _checker.CompletedAsync( examModuleId );
		return result;
	}
}
