/*
 * Thin HTTP layer over the injected voice KIM service: each action forwards its query or body
 * arguments to one service call and shapes the outcome into an HTTP response. Actions wrapped in
 * try/catch turn any exception into a 400 carrying its message, while the plain getters and
 * setters let exceptions propagate. File endpoints answer 204 when the service yields null and
 * otherwise send the bytes with a fixed PDF or Ogg MIME type. The actions share no state beyond
 * the service instance, so any call order the exam flow needs must be kept by the service or the
 * client.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Net.Http.Headers;
using MimeTypes;
using Swashbuckle.AspNetCore.Annotations;
using Voice.Application.Contracts.Models;
using Voice.Application.Contracts.Models.Kim;
using Voice.Application.Contracts.Models.TextRes;
using Voice.Application.Contracts.Services;
using Task = System.Threading.Tasks.Task;

namespace VoiceApi.Controllers;

[Route( "api/[controller]" )]
[ApiController]
public class VoiceKimController : ControllerBase
{
	/// <summary>
	/// Set once by dependency injection through the constructor; every action goes through this one
	/// instance.
	/// </summary>
	private readonly IVoiceKimService _service;

	public VoiceKimController( IVoiceKimService service )
	{
		_service = service;
	}

	//Проверяет загружен ли КИМ
	[HttpGet( "isKimLoaded" )]
	public bool IsKimLoaded( int examModuleId )
	{
		// Synchronous pass-through: the bool becomes the response body, and an exception here is
		// not turned into a 400.
		return _service.IsKimLoaded( examModuleId );
	}

	//Включение пакета интернет-голоса
	[HttpPost( "loadInternetPackage" )]
	public async Task<IActionResult> LoadInternetPackage( int examModuleId )
	{
		// The catch-all maps any exception type to 400 with only the message as a plain-string
		// body, so clients cannot tell failure kinds apart by status code.
		try
		{
			await _service.LoadInternetPackageAsync( examModuleId );
			return Ok();
		}
		catch( Exception e )
		{
			return BadRequest( e.Message );
		}
	}

	//Отключение пакета интернет-голоса
	[HttpPost( "unloadInternetPackage" )]
	public void UnloadInternetPackage( int examModuleId )
	{
		// Returns void, so success is an empty 200; unlike loading, an exception here is not
		// converted to a 400.
		_service.UnloadInternetPackage( examModuleId );
	}
	
	//Найти КИМ
	[HttpPost( "findKim" )]
	[SwaggerResponse( 200, "VoiceKimInfo", typeof(VoiceKimInfo) )]
	public async Task<IActionResult> FindKim( int examModuleId, string regNumber )
	{
		try
		{
			// regNumber is passed through unchecked, so a null or empty value reaches the service
			// as is.
			var result = await _service.FindKimAsync( examModuleId, regNumber );
			return Ok( result );
		}
		catch( Exception e )
		{
			return BadRequest( e.Message );
		}
	}
	
	//Взять КИМ для технической проверки
	[HttpPost( "addOrGetTechKim" )]
	[SwaggerResponse( 200, "VoiceKimInfo", typeof(VoiceKimInfo) )]
	public async Task<IActionResult> AddOrGetTechKim( int examModuleId )
	{
		try
		{
			var result = await _service.AddOrGetTechKimAsync( examModuleId );
			return Ok( result );
		}
		catch( Exception e )
		{
			return BadRequest( e.Message );
		}
	}

	//Проверяет есть ли WAV для КИМа
	[HttpGet( "hasWav" )]
	public bool HasWav( int examModuleId, string regNumber)
	{
		return _service.HasWav(examModuleId, regNumber);
	}

	[HttpGet( "readKim" )]
	[SwaggerResponse( 200, "VoiceKimStructure", typeof(VoiceKimStructure) )]
	public IActionResult ReadKim( int examModuleId, string kimNumber )
	{
		try
		{
			// ReadKimStructure runs synchronously on the request thread; its errors are mapped to
			// 400 the same way as in the async actions.
			var result = _service.ReadKimStructure( examModuleId, kimNumber );
			return Ok( result );
		}
		catch( Exception e )
		{
			return BadRequest( e.Message );
		}
	}

	//Получение PDF файла заданий КИМ
	[HttpGet( "getKimPdf" )]
	[SwaggerResponse( 200, "download a file", typeof(FileContentResult) )]
	public IActionResult GetKimPdf( int examModuleId, string kimNumber )
	{
		var file = _service.GetKimPdf( examModuleId, kimNumber );
		// A null from the service is answered with 204 rather than 404, so the client sees a
		// successful but empty response.
		if( file == null )
			return NoContent();

		// The MIME type comes from the fixed ".pdf" extension, not from the file contents, giving
		// "application/pdf".
		var ext = MimeTypeMap.GetMimeType( ".pdf" );

		// FileDownloadName is always "kim.pdf" whatever kimNumber was requested.
		var result = new FileContentResult( file.Data, ext ) { FileDownloadName = "kim.pdf" };
		return result;
	}

	//Получение аудио файла
	[HttpGet( "getKimAudio" )]
	[SwaggerResponse( 200, "download a file", typeof(FileContentResult) )]
	public IActionResult GetKimAudio( int examModuleId, string kimNumber, int taskNumber, string fileName )
	{
		var file = _service.GetKimAudio( examModuleId, kimNumber, taskNumber, fileName );
		if( file == null )
			return NoContent();

		// FileName is URL-encoded in UTF-8 so the plain filename parameter stays ASCII, e.g. a
		// space becomes "+", while FileNameStar carries the raw name, which the header formatter
		// writes as an encoded extended parameter for clients that read it.
		var cd = new ContentDispositionHeaderValue( "attachment" )
		{
			FileName = System.Web.HttpUtility.UrlEncode( file.Name, System.Text.Encoding.UTF8 ),
			FileNameStar = file.Name
		};

		Response.Headers[HeaderNames.ContentDisposition] = cd.ToString();

		// Ogg is applied regardless of the extension in file.Name.
		var ext = MimeTypeMap.GetMimeType( ".ogg" );

		return new FileContentResult( file.Data, ext ) { FileDownloadName = file.Name };
	}

	//Конвертация записи в ogg
	[HttpPost( "convertToOgg" )]
	[SwaggerOperation( Summary = "Конвертирует существующую запись из WebM в Ogg и сохраняет в БД" )]
	public async Task<IActionResult> ConvertToOgg( Guid recordId )
	{
		try
		{
			// recordId is bound from the query; a string that is not a Guid fails model binding
			// and [ApiController] answers 400 before this runs.
			await _service.ConvertAndSaveToOggAsync( recordId );
			return Ok();
		}
		catch( Exception e )
		{
			// Unlike the other actions, the 400 body here is an object, serialized by default as
			// JSON like {"message": "..."}, so clients must read errors from this endpoint
			// differently.
			return BadRequest( new { Message = e.Message } );
		}
	}
	
	//Получение аудиосопровождения
	[HttpPost( "getSoundAccompaniment" )]
	[SwaggerResponse( 200, "download a file", typeof(FileContentResult) )]
	public async Task<IActionResult> GetSoundAccompaniment( [FromBody] SoundAccompanimentArgs args )
	{
		// args come from the JSON body because of [FromBody]; with [ApiController], a missing or
		// unparsable body is rejected with 400 before the service is called.
		var file = await _service.GetSoundAccompanimentAsync( args );
		// Same response shaping as GetKimAudio with the null test inverted: a non-null file is
		// sent with Content-Disposition and Ogg type, null falls through to 204.
		if( file != null )
		{
			var cd = new ContentDispositionHeaderValue( "attachment" )
			{
				FileName = System.Web.HttpUtility.UrlEncode( file.Name, System.Text.Encoding.UTF8 ),
				FileNameStar = file.Name
			};
			Response.Headers[HeaderNames.ContentDisposition] = cd.ToString();
			var ext = MimeTypeMap.GetMimeType( ".ogg" );
			return new FileContentResult( file.Data, ext ) { FileDownloadName = file.Name };
		}

		return NoContent();
	}

	//получить ТекстовыйРесурс
	[HttpGet( "getTextResource" )]
	public async Task<TextResource> GetTextResource( int examModuleId, string kimNumber )
	{
		// The result is serialized as returned; there is no error mapping, so service exceptions
		// reach the framework's exception handling.
		var result = await _service.GetTextResourceAsync( examModuleId, kimNumber );
		return result;
	}

	//Задать настройки фоновой мелодии
	[HttpPost( "setBgMelodySettings" )]
	public async Task SetBackgroundMelodySettings( int examModuleId, string kimNumber, BackgroundMelodySettings settings )
	{
		// Under [ApiController], settings is a complex type and is bound from the JSON body, while
		// examModuleId and kimNumber come from the query string.
		await _service.SetBackgroundMelodySettingsAsync( examModuleId, kimNumber, settings );
	}
	
	//Получить настройки фоновой мелодии
	[HttpGet( "getBgMelodySettings" )]
	public async Task<BackgroundMelodySettings> GetBackgroundMelodySettings( int examModuleId, string kimNumber)
	{
		var result = await _service.GetBackgroundMelodySettingsAsync( examModuleId, kimNumber );
		return result;
	}

	//Установка порога громкости микрофона
	[HttpPost( "setSpeakerVolume" )]
	public async Task SetSpeakerVolume( int examModuleId, string kimNumber, float speakerVolume )
	{
		// speakerVolume is not range-checked here; any float that binds is handed to the service.
		await _service.SetSpeakerVolumeAsync( examModuleId, kimNumber, speakerVolume );
	}
	[HttpGet( "getSpeakerVolume" )]
	public async Task<float> GetSpeakerVolume( int examModuleId, string kimNumber)
	{
		var result = await _service.GetSpeakerVolumeAsync( examModuleId, kimNumber);
		return result;
	}

	// Задаёт имя аудиовхода
	[HttpPost( "setAudioInDeviceName" )]
	public async Task SetAudioInDevicename( int examModuleId, string kimNumber, string audioInDeviceName )
	{
		await _service.SetAudioInDeviceNameAsync( examModuleId, kimNumber, audioInDeviceName );
	}

	//Задаёт дату и время начала экзамена
	[HttpPost( "setBeginExamDateTime" )]
	public async Task SetBeginExamDateTime( int examModuleId, string kimNumber)
	{
		// The request carries no time value, so whatever moment is stored is chosen by the
		// service.
		await _service.SetBeginExamDateTimeAsync( examModuleId, kimNumber);
	}

	//Задаёт дату и время окончания экзамена
	[HttpPost( "setEndExamDateTime" )]
	public async Task SetEndExamDateTime( int examModuleId, string kimNumber)
	{
		await _service.SetEndExamDateTimeAsync( examModuleId, kimNumber);
	}

	//сброс попытки
	[HttpPost("clearExamData")]
	[SwaggerOperation( Summary = "Удаляет все данные о пройденном экзамене" )]
	public async Task<IActionResult> ClearExamData(int examModuleId)
	{
		try
		{
			// Keyed by exam module only, with no KIM number, unlike the per-KIM setters above.
			await _service.ClearExamDataAsync( examModuleId );
			return Ok();
		}
		catch( Exception e )
		{
			return BadRequest( e.Message );
		}
	}
}
