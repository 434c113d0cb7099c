/*
 * Finds the grid template image for a scanned blank. GetGridTemplateAsync loads the scan's
 * metadata through the domain scan service, asks the recognition server for the matching template
 * name, then reads that template's bytes from the template source and wraps them as a PNG
 * ScanFile. The recognition server address comes from the API registration made under the name
 * "recognition". Null is returned when the server reports no template name or the source has no
 * file. The protected virtual members let a subclass change how scan info or the template is
 * obtained.
 */
using Microsoft.Extensions.Logging;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Scan.Domain.Shared.Contracts;
using Scan.Domain.Shared.Contracts.GridTemplateSources;
using Shared.Application.Contracts.Services;
using RecognitionApi;
using Scan.Domain.Shared.Models;
using MimeTypes;

namespace Scan.Application.Services
{
    /// <summary>
    /// Управление получением сведений по макетам бланков
    /// </summary>
    public class GridTemplateService : IGridTemplateService
    {
        private readonly IApiRegistrationService _apiRegistrationService;
        private readonly IGridTemplateSource _gridTemplateSource;
        protected readonly IConfigurationService ConfigurationService;
        protected readonly ILogger<GridTemplateService> Logger;
        protected readonly Scan.Domain.Shared.Contracts.IScanService ScanService;

        public GridTemplateService(IApiRegistrationService apiRegistrationService,
            Scan.Domain.Shared.Contracts.IScanService scanService,
            IConfigurationService configurationService,
            IGridTemplateSource gridTemplateSource,
            ILogger<GridTemplateService> logger)
        {
            _apiRegistrationService = apiRegistrationService;
            ScanService = scanService;
            ConfigurationService = configurationService;
            _gridTemplateSource = gridTemplateSource;
            Logger = logger;
        }

        /// <summary>
        /// Метод получения макета бланка
        /// </summary>
        /// <param name="scanId">Код скана бланка</param>
        public virtual async Task<ScanFile?> GetGridTemplateAsync(Guid scanId)
        {
            ScanInfo scanInfo = await GetScanInfo(scanId);
            // Exam type and blank type are sent as enum names, while the blank subtype is sent as
            // its integer value.
            var recognitionArgs = new RecognitionArgs
            {
                ExamType = ConfigurationService.ExamType.ToString(),
                SubjectCode = scanInfo.SubjectCode,
                BlankType = scanInfo.BlankType.ToString(),
                BlankSubType = (int)scanInfo.BlankSubType,
                PageNumber = scanInfo.PageNo
            };
            RecognitionTemplate template;
            try
            {
                using RecognitionService recognitionService = GetRecognitionService();
                template = await recognitionService.GetTemplateNameAsync(recognitionArgs);
            }
            finally
            {
                Logger.LogInformation("Destroy recognition service proxy");
            }

            // A null or empty name means the server has no template for these arguments.
            if (string.IsNullOrEmpty(template.Name))
                return null;

            return await GetGridFileAsync(template.Name);
        }

        /// <summary>
        /// Метод получения файла бланка по наименованию
        /// </summary>
        /// <param name="templateName">Наименование бланка</param>
        protected async Task<ScanFile?> GetGridFileAsync(string templateName)
        {
            var file = await _gridTemplateSource.GetTemplateAsync(templateName);
            if (file == null)
            {
                return null;
            }
            // The content type is set to the PNG MIME type for every template, whatever bytes the
            // source returned.
            return new ScanFile()
            {
                ContentType = MimeTypeMap.GetMimeType("png"),
                Data = file,
            };
        }

        /// <summary>
        /// Метод получения информации о скане бланка
        /// </summary>
        /// <param name="scanId">Код формы</param>
        protected virtual async Task<ScanInfo> GetScanInfo(Guid scanId)
        {
            return await ScanService.GetScanInfoAsync(scanId);
        }

        protected RecognitionService GetRecognitionService()
        {
            // Relies on RegisterRecognitionApi having registered the "recognition" base URL at
            // startup.
            string baseUrl = _apiRegistrationService.GetBaseUrl("recognition");
            Logger.LogInformation($"Recognition service baseUrl: {baseUrl}.");
            // A new HttpClient is created on each call and handed to the RecognitionService, which
            // the caller disposes.
            return new RecognitionService(baseUrl,
                new HttpClient());
        }
    }
}
