/*
 * Serves one prepared audio instruction at GET api/AudioInstruction/get. The injected service
 * supplies the bytes, and the action returns them as an OGG download named instruction.ogg.
 */
using Kege.Application.Contracts.Services;
using Microsoft.AspNetCore.Mvc;
using MimeTypes;
using Swashbuckle.AspNetCore.Annotations;

namespace KegeApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class AudioInstructionController : ControllerBase
    {
        private readonly IAudioInstructionService _service;
        public AudioInstructionController(IAudioInstructionService service
            )
        {
            _service = service;
        }

        /// <summary>
        /// Загружает заранее подготовленный аудио файл с инструкцией
        /// </summary>
        [HttpGet("get")]
        [SwaggerResponse(200, "Download a file.", typeof(FileContentResult))]
        public async Task<IActionResult> Get()
        {
            try
            {
                var data = await _service.GetInstructionAsync();
                // A null result becomes 204 No Content, so the client gets no empty file.
                if (data == null)
                    return NoContent();
                var result = new FileContentResult(data, MimeTypeMap.GetMimeType(".ogg"))
                {
                    FileDownloadName = "instruction.ogg"
                };
                return result;
            }
            catch (Exception ex)
            {
                // Any exception from the service becomes a 400 response whose body is only the
                // exception message.
                return BadRequest(ex.Message);
            }
        }
    }
}
