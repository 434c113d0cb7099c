namespace Recognition.Application.Contracts.Models;

public class RecognitionArgs
{
    /// <summary>
    /// Тип қызмет
    /// </summary>
    public string ExamType { get; set; }

    /// <summary>
    /// Код предмета
    /// </summary>
    public int SubjectCode { get; set; }

    /// <summary>
    /// Тип бланка ответов
    /// </summary>
    public string BlankType { get; set; }

    /// <summary>
    /// 0 - лицевая часть
    /// 1 - оратная часть
    /// </summary>
    public int BlankSubType { get; set; }

    /// <summary>
    /// Page number
    /// </summary>
    public int PageNumber { get; set; }
}
