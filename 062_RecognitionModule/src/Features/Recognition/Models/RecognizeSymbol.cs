using System.Drawing;

namespace RecognitionModule.Features.Recognition.Models
{
    /// <summary>
    /// Распознанный символ.
    /// </summary>
    public class RecognizeSymbol
    {
        /// <summary>
        /// Распознанный символ.
        /// </summary>
        public char Value { get; set; }

        /// <summary>
        /// Вероятность распознавания.
        /// </summary>
        public float Prob { get; set; }

        /// <summary>
        /// Порядок символа.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Расположение символа на изображении.
        /// </summary>
        public Rectangle Rectangle { get; set; }

        /// <summary>
        /// Изображение символа.
        /// </summary>
        public byte[]? Image { get; set; }
    }
}
