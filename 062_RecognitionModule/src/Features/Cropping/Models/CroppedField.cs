using System.Collections.Generic;
using OpenCvSharp;

namespace RecognitionModule.Features.Cropping.Models
{
    /// <summary>
    /// Класс хранящий нарезанное поле
    /// </summary>
    public class CroppedField
    {
        /// <summary>
        /// Координаты нарезанного изображения
        /// </summary>
        public System.Drawing.Rectangle RectImageToProcess { get; set; }

        /// <summary>
        /// Тип поля
        /// </summary>
        public string FieldType { get; set; }

        /// <summary>
        /// Наименование поля
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Raw expected-value string copied from the field config and passed on to result
        /// processing.
        /// </summary>
        public string ExpectedValues { get; set; }


        /// <summary>
        /// Необходимость получения результата нарезки по ячейкам
        /// </summary>
        public string CropResultMode { get; set; }

        /// <summary>
        /// Изображение поля
        /// </summary>
        public Mat Image { get; set; } = null;

        /// <summary>
        /// Коллекция нарезанных символов
        /// </summary>
        public List<CroppedSymbol> CroppedSymbols { get; set; } = new List<CroppedSymbol>();
    }
}
