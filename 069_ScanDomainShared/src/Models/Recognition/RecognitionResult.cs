using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Scan.Domain.Shared.Models.Recognition;

/// <summary>
/// Результаты распознавания изображений
/// </summary>
public class RecognitionResult
{
    /// <summary>
    /// Успешные операции распознавания
    /// </summary>
    public bool Success { get; set; }
    
    /// <summary>
    /// Успешность операции сопоставления
    /// </summary>
    public bool AlignmentResult { get; set; }

    /// <summary>
    /// Ошибка, возникшая при выполнении операции сопоставления
    /// </summary>
    public string AlignmentError { get; set; }

    /// <summary>
    /// Коэффициент сопоставления изображений
    /// </summary>
    public float AlignmentRatio { get; set; }

    /// <summary>
    /// Метод сопоставления изображений
    /// </summary>
    public string AlignmentMethod { get; set; }

    /// <summary>
    /// Ошибка, возникшая при выполнении операции
    /// </summary>
    public string Error { get; set; }

    /// <summary>
    /// Обработанное изображение
    /// </summary>
    [JsonIgnore]
    public byte[] ProcessedImage { get; set; }

    /// <summary>
    /// Ужатое изображение для предпросмотра
    /// </summary>
    public byte[] PreviewImage { get; set; }

    /// <summary>
    /// Название шаблона распознавания
    /// </summary>
    public string TemplateName { get; set; }

    /// <summary>
    /// Распознанные поля
    /// </summary>
    public List<RecognizeField> Fields { get; set; }

    /// <summary>
    /// Распознанные фрагменты
    /// </summary>
    public List<RecognitionFragment> Fragments { get; set; }
}
