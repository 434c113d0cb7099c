using OpenCvSharp;

namespace RecognitionModule.Features.Recognition;

internal class Contour
{
    /// <summary>
    /// Обрезает изображение по границам содержимого с заданным отступом
    /// </summary>
    /// <param name="img">Изображение для обрезки</param>
    /// <param name="threshold">Порог бинаризации</param>
    /// <param name="padding">Отступ вокруг содержимого</param>
    /// <returns>Mat</returns>
    internal Mat CropCountour(Mat img, int threshold = 30, int padding = 2)
    {
        using var gray = new Mat();
        Cv2.Threshold(img, gray, threshold, 255, ThresholdTypes.BinaryInv);

        using var nonZero = gray.FindNonZero();
        var rect = Cv2.BoundingRect(nonZero);

        // Padding is clamped to the image edges, so the crop always lies inside img.
        var x = Math.Max(0, rect.X - padding);
        var y = Math.Max(0, rect.Y - padding);
        var width = Math.Min(img.Width - x, rect.Width + 2 * padding);
        var height = Math.Min(img.Height - y, rect.Height + 2 * padding);

        // This Mat shares memory with img, so img must outlive the returned Mat.
        var croppedImg = new Mat(img, new Rect(x, y, width, height));


        return croppedImg;
    }
}
