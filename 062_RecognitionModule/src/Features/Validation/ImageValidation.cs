using System.Text;
using OpenCvSharp;
using RecognitionModule.Core.Configuration;
using RecognitionModule.Features.Validation.Enums;
using RecognitionModule.Features.Validation.Models;

namespace RecognitionModule.Features.Validation;

internal static class ImageValidation
{
    /// <summary>
    /// Производит валидацию сканированного изображения
    /// </summary>
    /// <param name="image">Изображение для валидации</param>
    /// <param name="config">Конфигурация бланка</param>
    /// <returns>Результат валидации</returns>
    internal static ValidationResult Validate(Mat image, Config config)
    {
        // The orientation check runs before the empty check. An empty Mat has zero width and
        // height, so it would count as Square; the orientation check is skipped for it.
        var result = new ValidationResult { Success = true, Error = string.Empty };
        var sb = new StringBuilder();

        // Проверка ориентации
        if (!image.Empty() && !CheckOrientation(image, config))
        {
            sb.Append($"Ориентация изображения не соответствует шаблону");
            sb.Append(Environment.NewLine);
        }

        // Проверка на пустоту/повреждённость
        if (image.Empty())
        {
            sb.Append($"Изображение повреждено или отсутствует [0 байт]");
            sb.Append(Environment.NewLine);
        }

        // Возвращаем result
        if (sb.Length > 0)
        {
            result.Success = false;
            result.Error = sb.ToString();
        }

        return result;
    }

    /// <summary>
    /// Проверяет ориентацию изображения. Используется для бланков с фиксированной ориентацией - книжной/альбомной
    /// </summary>
    /// <param name="image">Изображение для обработки</param>
    /// <param name="config">Конфигурация бланка</param>
    /// <returns>Результат проверки</returns>
    private static bool CheckOrientation(Mat image, Config config)
    {
        var cfgWidth = config.Width;
        var cfgHeight = config.Height;
        ImageOrientationEnum cfgOrientation;
        // Square is reached only when the sides are exactly equal. A scan one pixel off from a
        // square template fails.
        if (cfgWidth > cfgHeight)
            cfgOrientation = ImageOrientationEnum.Landscape;
        else if (cfgHeight > cfgWidth)
            cfgOrientation = ImageOrientationEnum.Portrait;
        else
            cfgOrientation = ImageOrientationEnum.Square;
        
        ImageOrientationEnum imgOrientation;
        if (image.Width > image.Height)
            imgOrientation = ImageOrientationEnum.Landscape;
        else if (image.Height > image.Width)
            imgOrientation = ImageOrientationEnum.Portrait;
        else
            imgOrientation = ImageOrientationEnum.Square;
        
        return imgOrientation == cfgOrientation;
    }
}
