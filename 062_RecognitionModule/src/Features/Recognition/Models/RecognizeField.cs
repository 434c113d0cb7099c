using System.Collections.Generic;
using System.Drawing;

namespace RecognitionModule.Features.Recognition.Models
{
    /// <summary>
    /// Распознанное поле.
    /// </summary>
    public class RecognizeField
    {
        /// <summary>
        /// Наименование поля.
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// Тип поля.
        /// </summary>
        public string? Type { get; set; }

        /// <summary>
        /// Распознанные символы на поле.
        /// </summary>
        public List<RecognizeSymbol> Symbols { get; set; } = new List<RecognizeSymbol>();

        /// <summary>
        /// Изображение поля.
        /// </summary>
        public byte[]? Image { get; set; }

        /// <summary>
        /// Расположение поля на изображении.
        /// </summary>
        public Rectangle Rectangle { get; set; }
    }
}
