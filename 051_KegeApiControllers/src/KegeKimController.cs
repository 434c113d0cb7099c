using Kege.Application.Contracts.Models;
using Kege.Application.Contracts.Models.Kim;
using Kege.Application.Contracts.Services;
using Kege.Domain.Shared.Models;
using Microsoft.AspNetCore.Mvc;
using MimeTypes;
using Swashbuckle.AspNetCore.Annotations;

namespace KegeApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class KegeKimController : ControllerBase
    {
        private readonly IKegeKimService _service;
        public KegeKimController(IKegeKimService service)
        {
            _service = service;
        }

        /// <summary>
        /// Удаляет активные попытки для всех
        /// </summary>
        /// <param name="examModuleId">номер компьютера</param>
        [HttpPost("deleteNotStartedAttempts")]
        public Task DeleteNotStartedAttempts(int examModuleId)
        {
            var task = _service.DeleteNotStartedAttemptsAsync(examModuleId);
            return task;
        }

        /// <summary>
        /// Проверет, был ли загружен КИМ(интернет-пакет) с прошлого запуска
        /// </summary>
        /// <param name="examModuleId">номер компьютера</param>
        [HttpGet("isKimLoaded")]
        public bool IsKimLoaded(int examModuleId)
        {
            return _service.IsKimLoaded(examModuleId);
        }

        /// <summary>
        /// Загружает интернет-пакет в ЦБД
        /// </summary>
        /// <param name="examModuleId">номер компьютера</param>
        [HttpPost("loadInternetPackage")]
        public async Task<IActionResult> LoadInternetPackage(int examModuleId)
        {
            try
            {
                await _service.LoadInternetPackageAsync(examModuleId);
                return Ok();
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }
        }

        /// <summary>
        /// Удаляет интернет-пакет из ЦБД
        /// </summary>
        /// <param name="examModuleId">номер компьютера</param>
        [HttpPost("unloadInternetPackage")]
        public void UnloadInternetPackage(int examModuleId)
        {
            _service.UnloadInternetPackage(examModuleId);
        }

        /// <summary>
        /// Находит КИМ по регистрационному номеру
        /// </summary>
        /// <param name="examModuleId">номер компьютера</param>
        /// <param name="regNumber">регистрационный номер</param>
        [HttpPost("findKim")]
        [SwaggerResponse(200, "KegeKimInfo", typeof(KegeKimInfo))]
        public async Task<IActionResult> FindKim(int examModuleId, string regNumber)
        {
            try
            {

                var result = await _service.FindKimAsync(examModuleId, regNumber);
                return Ok(result);
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }
        }

        /// <summary>
        /// Копирует выбранный КИМ и распаковывает в рабочую папку локально
        /// </summary>
        /// <param name="examModuleId">Номер компьютера</param>
        /// <param name="kimNumber">Номер КИМа</param>
        [HttpGet("readKim")]
        [SwaggerResponse(200, "KegeKimStructure", typeof(KegeKimStructure))]
        public IActionResult ReadKim(int examModuleId, string kimNumber)
        {
            try
            {
                var structure = _service.ReadKimStructure(examModuleId, kimNumber);
                return Ok(structure);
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
        [SwaggerResponse(200, "KegeKimStructure", typeof(KegeKimStructure))]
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
        /// Ищет в папке с КИМом файл КИМа в pdf и возвращает его.
        /// </summary>
        /// <param name="examModuleId">Номер компьютера</param>
        /// <param name="kimNumber">Номер КИМа</param>
        [HttpGet("getKimPdf")]
        [SwaggerResponse(200, "download a file", typeof(FileContentResult))]
        public IActionResult GetKimPdf(int examModuleId, string kimNumber, bool isOvz)
        {
            var pdfFile = _service.GetKimPdf(examModuleId, kimNumber, isOvz);

            if (pdfFile == null)
                return NoContent();

            var result = new FileContentResult(pdfFile.Data, MimeTypeMap.GetMimeType(".pdf"))
            {
                FileDownloadName = "kim.pdf"
            };
            return result;
        }

        /// <summary>
        /// Удаляет ответы на задания выбранного Кима в ЦБД
        /// </summary>
        /// <param name="kegeTaskId">Идентификатор загруженного задания</param>
        [HttpDelete("deleteTaskAnswers")]
        [SwaggerResponse(204)]
        public async Task<IActionResult> DeleteTaskAnswers(Guid kegeTaskId)
        {
            try
            {
                await _service.DeleteAnswersByTaskId(kegeTaskId);
                return NoContent();
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }
        }

        /// <summary>
        /// Сохраняет ответы на задания выбранного Кима в ЦБД
        /// </summary>
        /// <param name="kegeTaskId">Идентификатор задания</param>
        /// <param name="answers">Ответы</param>
        [HttpPost("saveTaskAnswers")]
        [SwaggerResponse(200)]
        public async Task<IActionResult> SaveTaskAnswers(Guid kegeTaskId, [FromBody] List<KegeAnswerValue> answers)
        {
            try
            {
                await _service.SaveTaskAnswer(kegeTaskId, answers);
                return Ok();
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }
        }

        /// <summary>
        /// Скачивает файл доп. материала
        /// </summary>
        /// <param name="examModuleId">Номер компьютера</param>
        /// <param name="kimNumber">Номер КИМа</param>
        /// <param name="file">Имя файла в содержимом КИМа</param>
        /// <param name="fileName">Имя файла доп. материала</param>
        /// <param name="fileHash">Хэш файла доп. материала</param>
        [HttpGet("getKimAttachment")]
        [SwaggerResponse(200, "download a file")]
        public async Task<IActionResult> GetKimAttachment(int examModuleId, string kimNumber, string file, string fileName, string fileHash)
        {
            try
            {
                await _service.DownloadAttachment(examModuleId, kimNumber, file, fileName, fileHash);
                return Ok();
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }
        }

        /// <summary>
        /// Создает рабочую папку
        /// </summary>
        /// <param name="examModuleId">номер компьютера</param>
        [HttpGet("createWorkingDirectory")]
        [SwaggerResponse(200)]
        public async Task<IActionResult> CreateWorkingDirectory(int examModuleId, string kimNumber)
        {
            try
            {
                await _service.CreateWorkingDirectory(examModuleId, kimNumber);

                return Ok();
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }
        }

        /// <summary>
        /// Возвращает хэш ответов
        /// </summary>
        /// <param name="kimId">Идентификатор КИМа</param>
        [HttpGet("getAnswersHash")]
        [SwaggerResponse(200, "HashResponse", typeof(HashResponse))]
        public async Task<IActionResult> GetAnswersHash(Guid kimId)
        {
            try
            {
                var result = await _service.GetAnswersHash(kimId);
                return Ok(result);
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }
        }

        /// <summary>
        /// Устанавливает признак согласия/несогласия с выставлением баллов и отправки в минобр.
        /// </summary>
        [HttpPatch("setConfirmationDate")]
        [SwaggerResponse(200, "KegeKimInfo", typeof(KegeKimInfo))]
        public async Task<IActionResult> SetConfirmationDate(Guid kimId, bool isAgreed)
        {
            try
            {
                var result = await _service.SetConfirmationDate(kimId, isAgreed);
                return Ok(result);
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }
        }

        /// <summary>
        /// Загрузка протокола
        /// </summary>
        [HttpGet("getKimProtocol")]
        [SwaggerResponse(200, "download a file", typeof(FileContentResult))]
        public async Task<IActionResult> GetProtocolPdf(Guid kegeKimId)
        {
            var pdfFile = await _service.GetProtocolPdf(kegeKimId);

            if (pdfFile == null)
                return NoContent();

            var result = new FileContentResult(pdfFile.Data, MimeTypeMap.GetMimeType(".pdf"))
            {
                FileDownloadName = "protocol.pdf"
            };
            return result;
        }

        /// <summary>
        /// Получает актуальный КИМ
        /// </summary>
        /// <param name="examModuleId">Номер компьютера</param>
        [HttpGet("getLatestKim")]
        [SwaggerResponse(200, "KegeKimInfo", typeof(KegeKimInfo))]
        public async Task<IActionResult> GetLatestKim(int examModuleId)
        {
            try
            {
                var kim = await _service.GetLatestKim(examModuleId);
                return Ok(kim);
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }
        }

        /// <summary>
        /// Устанавливает дату окончания работы(выполнения) задач КИМа
        /// </summary>
        [HttpPatch("SetFinishDate")]
        public async Task<IActionResult> SetFinishDate(Guid kegeKimId)
        {
            try
            {
                await _service.SetKimFinishDate(kegeKimId);
                return Ok();
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }
        }

        /// <summary>
        /// Устанавливает дату начала работы(выполнения) задач КИМа
        /// </summary>
        [HttpPatch("SetStartDate")]
        public async Task<IActionResult> SetStartDate(Guid kegeKimId)
        {
            try
            {
                await _service.SetKimStartDate(kegeKimId);
                return Ok();
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }
        }

        /// <summary>
        /// Сбрасывает экзамен для экзаменуемого (Будет считать его не начавшим выполнение)
        /// </summary>
        /// <param name="examModuleId">Номер компьютера</param>
        /// <param name="regNumber">Регистрационный номер экзаменуемого</param>
        [HttpPatch("resetExam")]
        public async Task<IActionResult> ResetExam(int examModuleId, string regNumber)
        {
            try
            {
                await _service.ResetExam(examModuleId, regNumber);
                return Ok();
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }
        }

        /// <summary>
        /// Очищает данные загруженного КИМа
        /// </summary>
        /// <param name="examModuleId">Номер компьютера</param>
        [HttpPatch("clearKegeExamData")]
        public async Task<IActionResult> ClearKegeExamData(int examModuleId)
        {
            try
            {
                await _service.ClearKegeExamData(examModuleId);
                return Ok();
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }
        }
    }
}
