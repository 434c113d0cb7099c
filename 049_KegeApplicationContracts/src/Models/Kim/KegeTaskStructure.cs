namespace Kege.Application.Contracts.Models.Kim;

/// <inheritdoc />
public class KegeTaskStructure
{
    /// <summary>
    /// Идентификатор задания (GUID)
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Массив сформированных в предыдущем сеансе ответов
    /// </summary>
    public List<KegeAnswerValue> AnswerValue { get; set; } = null!;

    /// <summary>
    /// Порядковый номер задания в варианте работы
    /// </summary>
    public int Number { get; set; }

    /// <summary>
    /// Условное обозначение задания в соответствии с кодификатором
    /// </summary>
    public string Label { get; set; }

    /// <summary>
    /// Номер страницы в PDF-файле КИМ, на которой находится конец задания
    /// </summary>
    public int PDFPageNumber { get; set; }

    /// <summary>
    /// Свойства поля для ответа
    /// </summary>
    public KegeAnswerProperty AnswerProperty { get; set; } = null!;

    /// <summary>
    /// Информация о вложениях к заданию
    /// </summary>
    public List<KegeAttachmentStructure> Attachments { get; set; }
}
