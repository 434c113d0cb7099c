using OpenCvSharp;

namespace RecognitionModule.Core.Extensions
{
    internal static class MatExtensions
    {
        /// <summary>Краткое описание изображения для журнала: размер, каналы, тип, средняя яркость</summary>
        internal static string AnalyzeImage(this Mat image)
        {
            return $"{image.Width}x{image.Height}, каналов {image.Channels()}, тип {image.Type()}, средняя яркость {image.Mean().Val0:F1}";
        }
    }
}
