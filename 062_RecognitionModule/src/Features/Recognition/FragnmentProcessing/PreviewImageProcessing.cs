using OpenCvSharp;

using RecognitionModule.Core.Configuration;
using RecognitionModule.Core.Utilities;

namespace RecognitionModule.Features.Recognition.FragnmentProcessing
{
    /// <summary>
    /// Обработка фрагментов.
    /// </summary>
    internal static class PreviewImageProcessing
    {
        /// <summary>
        /// Получение изображения для рассмотрения.
        /// </summary>
        /// <param name="image">Обрабатываемое изображение.</param>
        /// <param name="cfg">Конфигурационный файл.</param>
        /// <returns>Возвращает уменьшенное изображение из обрабатываемого изображения.</returns>
        internal static byte[]? GetPreviewImage(Mat image, Config cfg)
        {
            byte[]? previewImage;
            // With no preview settings in the config, null is returned and no image is encoded.
            if (cfg.PreviewImage != null)
            {
                using var PreviewImage = new Mat();
                // The preview is resized to exactly the configured width and height, so the aspect
                // ratio is not preserved.
                Cv2.Resize(image, PreviewImage, new Size(cfg.PreviewImage.Width, cfg.PreviewImage.Height), interpolation: InterpolationFlags.Linear);
                previewImage = Encoder.EncodeToBinaryImage(PreviewImage);

            }
            else
            {
                return null;
            }
            return previewImage;
        }
    }
}
