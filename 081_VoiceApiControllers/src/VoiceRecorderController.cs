/*
 * Receives and serves voice recordings for an exam module and KIM number. Uploads arrive as
 * multipart forms bound to Record. Each file is buffered into memory, its timestamps are shifted
 * to server local time, and the bytes, name and content type go to the KIM service. Save hands
 * over the whole file; SaveChunks hands over indexed chunks flagged as last or not. The read
 * actions return record lists, per-KIM info and files as JSON, while GetRecord streams one stored
 * record as an Ogg attachment.
 */
using System.Web;
using Microsoft.AspNetCore.Mvc;
using Voice.Application.Contracts.Models;
using Voice.Application.Contracts.Models.Kim;
using Voice.Application.Contracts.Services;
using Swashbuckle.AspNetCore.Annotations;
using Voice.Domain.Shared.Services;
using Microsoft.Net.Http.Headers;
using MimeTypes;

namespace VoiceApi.Controllers;

[Route("api/[controller]")]
[ApiController]
public class VoiceRecorderController : ControllerBase
{
    private readonly IVoiceKimService _voiceKimService;
    private readonly IAudioEncoder _audioEncoder;
    private readonly ILogger<VoiceRecorderController> _logger;
    
    public VoiceRecorderController(IVoiceKimService voiceKimService, ILogger<VoiceRecorderController> logger, IAudioEncoder audioEncoder)
    {
        _voiceKimService = voiceKimService;
        _logger = logger;
        _audioEncoder = audioEncoder;
    }

    [HttpPost("save")]
    public async Task<IActionResult> Save([FromForm]Record record)
    {
        try
        {
            // The whole upload is buffered in memory because VoiceRecord takes the file as a byte
            // array. The stream is disposed when the method returns.
            using var ms = new MemoryStream();

            await record.File.CopyToAsync(ms);

            var file = ms.ToArray();
                
            // ToLocalTime converts using the server's time zone, so a start of 10:00 UTC is stored
            // as 13:00 on a UTC+3 server. Values already marked Local are unchanged.
            await _voiceKimService.SaveRecordAsync(record.ExamModuleId, record.KimNumber, new VoiceRecord
            {
                RecordType = record.RecordType,
                TaskNumber = record.TaskNumber,
                StartTime = record.StartTime.ToLocalTime(),
                EndTime = record.EndTime.ToLocalTime(),
                PhotoNumber = record.PhotoNumber,
                File = file,
                FileName = record.File.FileName,
                ContentType = record.File.ContentType
            });

            return Ok();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "VoiceRecorder.Save");
            return BadRequest(ex.Message);
        }
    }

    [HttpPost("saveChunks")]
    public async Task<IActionResult> SaveChunks([FromForm]Record record, bool isLastChunk)
    {
        try
        {
            using var ms = new MemoryStream();
            await record.File.CopyToAsync(ms);

            var fileName = record.File.FileName;
            var data = ms.ToArray();
            var contentType = record.File.ContentType;

            await _voiceKimService.SaveRecordChunkAsync(record.ExamModuleId, record.KimNumber, isLastChunk, new VoiceRecord
            {
                RecordType = record.RecordType,
                TaskNumber = record.TaskNumber,
                StartTime = record.StartTime.ToLocalTime(),
                EndTime = record.EndTime.ToLocalTime(),
                PhotoNumber = record.PhotoNumber,
                ChunkIndex = record.ChunkIndex,
                File = data,
                FileName = fileName,
                ContentType = contentType
            });

            return Ok();
        }
        catch (Exception ex)
        {
            // Chunk failures are logged under the same "VoiceRecorder.Save" label that Save uses.
            _logger.LogError(ex, "VoiceRecorder.Save");
            return BadRequest(ex.Message);
        }
    }

    [HttpGet("getList")]
    public async Task<List<VoiceKimRecord>> GetList(int examModuleId, string kimNumber)
    {
        var kimRecords = await _voiceKimService.GetRecordsAsync(examModuleId, kimNumber, true);

        return kimRecords;
    }

    [HttpGet("getKimNumberRecInfo")]
    public async Task<VoiceKimRecord> GetKimNumberRecordInfo(int examModuleId, string kimNumber)
    {
        var kimNumberRecordInfo = await _voiceKimService.GetKimNumberRecordInfoAsync(examModuleId, kimNumber);

        return kimNumberRecordInfo;
    }

    [HttpGet("getKimNumber")]
    public async Task<Shared.Application.Contracts.Models.File> GetKimNumber(int examModuleId, string kimNumber)
    {
        var file = await _voiceKimService.GetKimNumberAsync(examModuleId, kimNumber);
        
        return file;
    }

    /// <summary>
    /// This action only reads, yet it is mapped to POST, and recordId binds from the query string.
    /// </summary>
    [HttpPost("getRecord")]
    [SwaggerResponse(StatusCodes.Status200OK, "Download a file.", typeof(FileContentResult))]
    public async Task<IActionResult> GetRecord(Guid recordId)
    {
        var voiceRecord = await _voiceKimService.GetRecordAsync(recordId);

        // A null record gives 204. Otherwise the response carries a URL-encoded filename plus the
        // raw name in filename*, like the other download actions.
        if (voiceRecord == null)
        {
            return NoContent();
        }
        
        var contentDisposition = new ContentDispositionHeaderValue("attachment")
        {
            FileName = HttpUtility.UrlEncode(voiceRecord.Name, System.Text.Encoding.UTF8),
            FileNameStar = voiceRecord.Name
        };
        Response.Headers[HeaderNames.ContentDisposition] = contentDisposition.ToString();

        return new FileContentResult(voiceRecord.Data, MimeTypeMap.GetMimeType(".ogg")) 
        { 
            FileDownloadName = voiceRecord.Name
        };
    }
}
