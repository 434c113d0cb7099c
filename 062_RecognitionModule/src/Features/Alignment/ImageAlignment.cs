/*
 * Aligns a working image to a grayscale template decoded from bytes and rejects results whose
 * alignment ratio is below 0.95. Alignment goes through AlignMethods: by repers when the config
 * defines any, otherwise without them. If that fails and SIFT is allowed, SIFT alignment is tried,
 * and its ratio is recomputed by ImageQualityMetrics from prepared copies of the aligned image and
 * the template. A failed SIFT attempt returns at once.
 */
using OpenCvSharp;
using RecognitionModule.Core.Configuration;
using RecognitionModule.Core.Logging;
using RecognitionModule.Features.Alignment.Helpers;
using RecognitionModule.Features.Alignment.Metrics;
using RecognitionModule.Features.Alignment.Models;
using System;
using static RecognitionModule.Core.Utilities.Encoder;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;

namespace RecognitionModule.Features.Alignment
{
    internal class ImageAlignment
    {
        #region fields

        private readonly ImageQualityMetrics _metrics = new ImageQualityMetrics();
        private readonly AlignmentFunctions _af = new AlignmentFunctions();
        private AlignMethods _am = new AlignMethods();
        private readonly InternalLogger _logger;

        #endregion

        internal ImageAlignment(InternalLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Without SIFT, a failed first attempt still reaches the ratio check below, which may
        /// overwrite its Error.
        /// </summary>
        internal AlignmentResult Align(Mat workingImage, byte[] templateIm, Config cfg, Guid operationId, bool useSift )
        {
            using (Mat template = Cv2.ImDecode(templateIm, ImreadModes.Grayscale))
            {
                AlignmentResult result = new AlignmentResult { OperationId = operationId };

                if (cfg.RepersCount > 0)
                {
                    result = _am.AlignByRepers(workingImage, template, cfg, _logger,operationId);
                }
                else
                {
                    result = _am.AlignWithoutRepers(workingImage, template,_logger, operationId);
                }

                if (!result.Success)
                {
                    _logger.Log(operationId, "Выравнивание по реперам не удалось (причина: " + result.Error + "). Попытка резервного выравнивания по SIFT.", LogLevel.Warning);

                    if (useSift)
                    {
                        result = _am.AlignBySift(workingImage, template, cfg, _logger,operationId);
                        if (!result.Success)
                        {
                            _logger.Log(operationId, "SIFT alignment error: " + result.Error, LogLevel.Error);
                            // Marked and returned here, so the 0.95 ratio check never runs on a
                            // SIFT failure.
                            result.AlignmentMethod = "Not aligned";

                            return result;
                        }

                        // The SIFT result carries its aligned image as encoded bytes, so it is
                        // decoded before both sides are prepared with the same cfg and compared.
                        Mat processedResult = _af.PrepareImage(result.ProcessedImage.DecodeByteImage(), cfg, false, true);
                        Mat processedTemplate = _af.PrepareImage(template, cfg, true, true);
                        result.AlignmentRatio = _metrics.Calculate(processedResult, processedTemplate);
                    }
                }

                // Applies to every result that reaches this point; for example, a ratio of 0.93
                // turns a successful alignment into a failure.
                if (result.AlignmentRatio < 0.95f)
                {
                    result.Success = false;
                    result.Error = $"Недостаточное качество выравнивания (ratio: {result.AlignmentRatio})";
                    _logger.Log(operationId, result.Error, LogLevel.Error);
                }

                return result;
            }
        }
    }
}
