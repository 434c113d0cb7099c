using OpenCvSharp;

namespace RecognitionModule.Features.Cropping.Models
{
    /// <summary>
    /// Класс хранящий нарезанный символ
    /// </summary>
    public class CroppedSymbol
    {
        /// <summary>
        /// Нарезанное изображение символа
        /// </summary>
        public Mat ImageToProcess { get; set; }

        /// <summary>
        /// Координаты нарезанного изображения
        /// </summary>
        public System.Drawing.Rectangle RectImageToProcess { get; set; }

        /// <summary>
        /// Изображение в контуре ячейки
        /// </summary>
        public Mat ImageToVerify { get; set; }

        /// <summary>
        /// Порядковый номер нарезанного символа
        /// </summary>
        public int Order { get; set; }
    }
}
