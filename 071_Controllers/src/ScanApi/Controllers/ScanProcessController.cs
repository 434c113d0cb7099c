/*
 * Runs the scan workflow over HTTP: it creates and lists scan sessions, starts the recognition
 * module, queues page images for background recognition, re-recognizes a stored scan and closes a
 * session. A "scan_process" flag in the shared memory cache is set when recognition starts and
 * removed when a session closes. Together with the background queue, this flag tells clients
 * through isEmptyQueue whether work is still pending. Most actions turn exceptions into 400 or 500
 * responses that carry the exception message.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Scan.Application.Contracts.Services.QueueService;
using Swashbuckle.AspNetCore.Annotations;

namespace ScanApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class ScanProcessController : Controller
    {
        private readonly ILogger<ScanProcessController> _logger;
        private readonly IScanProcessService _scanProcessService;
        private readonly IMemoryCache _memoryCache;
        private readonly IScanService _scanService;

        /// <summary>
        /// Actions only enqueue delegates here; the recognition work they wrap is not run inside
        /// these action calls.
        /// </summary>
        private IBackgroundTaskQueue _queue;

        public ScanProcessController(ILogger<ScanProcessController> logger, IScanProcessService scanProcessService, IMemoryCache memoryCache, IScanService scanService, IBackgroundTaskQueue queue)
        {
            _logger = logger;
            _scanProcessService = scanProcessService;
            _memoryCache = memoryCache;
            _scanService = scanService;
            _queue = queue;
        }

        [HttpGet("initRecognitionModule")]
        public async Task<IActionResult> InitRecognitionModule()
        {
            try
            {
                _logger.LogDebug("initRecognitionModule: scan_process set in True");
                // The flag is set before initialization, so isEmptyQueue reports pending work
                // while the module is still starting, and the flag stays set if initialization
                // throws.
                _memoryCache.Set("scan_process", true);

                await _scanProcessService.InitRecognitionModule();
                return Ok();
            }
            catch (Exception exc)
            {
                return BadRequest(exc.Message);
            }
        }

        [HttpGet("isEmptyQueue")]
        public bool IsEmptyQueue()
        {
            bool flag;

            // A missing flag counts as false, so before any recognition run only the queue decides
            // the answer.
            if (!_memoryCache.TryGetValue("scan_process", out flag))
            {
                flag = false;
                _logger.LogDebug("scan_process not in memoryCach");
            }

            _logger.LogDebug($"isEmptyQueue: scan_process {flag}");

            // True only when the queue is empty and no run is flagged; an empty queue with the
            // flag set still gives false.
            return _queue.IsEmpty() && !flag;
        }

        [HttpPost("processImage-develop")]
        public async Task<IActionResult> ProcessImage(IFormFile input, int examModuleId, int scanSessionId)
        {
            try
            {
                // The upload is buffered in memory, and the queued delegate passes those bytes on
                // together with the file name.
                using(MemoryStream ms = new MemoryStream())
                {
                    await input.CopyToAsync(ms);
                    _queue.QueueBackgroundWorkItem(async (token) =>
                    {
                        await _scanProcessService.ProcessImageAsync(input.FileName, ms.ToArray(), examModuleId, scanSessionId);
                    });

                    _logger.LogInformation($"adding in queue processImage {input.FileName}.");
                    // Ok only means the item was queued, not that recognition succeeded.
                    return Ok();
                }                
            }
            catch (Exception exc)
            {
                _logger.LogError(exc.Message);
                return StatusCode(500, exc.Message);
            }
        }

        [HttpPost("processImage")]
        public IActionResult ProcessImage(ProcessImageInput input)
        {
            try
            {
                // The queue's cancellation token is forwarded to the service, while the develop
                // variant ignores it.
                _queue.QueueBackgroundWorkItem(async (token) =>
                {
                    await _scanProcessService.ProcessImageAsync(input, token);
                });
                _logger.LogInformation($"adding in queue processImage {input.FileName}.");
                return Ok();
            }
            catch (Exception exc)
            {
                _logger.LogError(exc.Message);
                return StatusCode(500, exc.Message);
            }
        }

        [HttpPost("re-recognizeImage")]
        public async Task<IActionResult> ReRecognizeImage(Guid scanId)
        {
            try
            {
                // Unlike the upload actions, re-recognition is awaited within the request, so its
                // errors come back as 400.
                await _scanProcessService.ProcessImageAsync(scanId);
                return Ok();
            }
            catch (Exception exc)
            {
                return BadRequest(exc.Message);
            }
        }

        [HttpPost("closeScanSession")]
        public async Task<ScanSessionResult> CloseScanSession(int scanSessionId)
        {
            // Clearing the flag first lets isEmptyQueue turn true once the queue drains, even if
            // closing then throws.
            _memoryCache.Remove("scan_process");

            return await _scanProcessService.CloseScanSessionAsync(scanSessionId);
        }

        [HttpPost("createScanSession")]
        [SwaggerResponse(200, Description = "scanSessionId", Type = typeof(int))]
        public async Task<IActionResult> CreateScanSession(Scanner scanner, int scanAuditoriumExamId)
        {
            try
            {
                // The new session id becomes the response body.
                int scanSessionId = await _scanProcessService.CreateScanSessionAsync(scanner, scanAuditoriumExamId);

                return Ok(scanSessionId);
            }
            catch (Exception exc)
            {
                return BadRequest(exc.Message);
            }
        }

        [HttpGet("getScanSessions")]
        public async Task<List<ScanSession>> GetScanSessions(int scanAuditoriumExamId)
        {
            // There is no exception handling here, so a failure surfaces as a server error rather
            // than a 400.
            return await _scanService.GetSessionsAsync(scanAuditoriumExamId, false);
        }
    }
}
