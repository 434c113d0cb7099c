using System.Collections.Generic;
using System.Drawing;

namespace RecognitionModule.Features.Recognition.Models
{
    /// <summary>
    /// Промежуточные результаты распознавания полей.
    /// </summary>
    internal class IntermediateResultField
    {
        /// <summary>
        /// Наименование поля.
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Символы, счтанные с поля.
        /// </summary>
        public List<IntermediateResultSymbol> Symbols { get; set; }

        /// <summary>
        /// Изображение.
        /// </summary>
        public byte[] Image { get; set; }

        /// <summary>
        /// Тип ячейки.
        /// </summary>
        public string FieldType { get; set; }

        /// <summary>
        /// Расположение поля на изображении.
        /// </summary>
        public Rectangle RectangleField { get; set; }
    }
}
