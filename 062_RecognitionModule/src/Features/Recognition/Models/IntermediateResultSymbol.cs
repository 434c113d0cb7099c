using RecognitionModule.Core.Models;
using System.Drawing;

namespace RecognitionModule.Features.Recognition.Models
{
    /// <summary>
    /// Промежуточные результаты распознавания символов.
    /// </summary>
    internal class IntermediateResultSymbol
    {
        /// <summary>
        /// Предсказание распознавания.
        /// </summary>
        public Prediction Prediction { get; set; }

        /// <summary>
        /// Порядок следования.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Расположение символа.
        /// </summary>
        public Rectangle SymbolRectangle { get; set; }

        /// <summary>
        /// Изображение символа.
        /// </summary>
        public byte[] Image { get; set; }
    }
}
