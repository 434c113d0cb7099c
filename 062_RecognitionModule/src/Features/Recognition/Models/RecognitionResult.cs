using RecognitionModule.Core.Models;
using System.Collections.Generic;

namespace RecognitionModule.Features.Recognition.Models
{
    /// <summary>
    /// Результат распознавания.
    /// </summary>
    public class RecognitionResult : Result
    {
        /// <summary>
        /// Фрагменты для предпросмотра.
        /// </summary>
        public List<Fragment> Fragments { get; set; } = new List<Fragment>();

        /// <summary>
        /// Изображение для предпросмотра.
        /// </summary>
        public byte[]? PreviewImage { get; set; }

        /// <summary>
        /// Распознанные поля.
        /// </summary>
        public List<RecognizeField> Fields { get; set; } = new List<RecognizeField>();

        /// <summary>
        /// Тип бланка.
        /// </summary>
        public string? BlankType { get; set; }

        /// <summary>
        /// Оценка выравнивания.
        /// </summary>
        public double AlignmentRatio { get; set; }

        /// <summary>
        /// Примененный метод выравнивание.
        /// </summary>
        public string AlignmentMethod { get; set; }
    }
}
