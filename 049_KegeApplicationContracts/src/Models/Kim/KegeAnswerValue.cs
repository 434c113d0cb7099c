namespace Kege.Application.Contracts.Models.Kim;

/// <inheritdoc />
public class KegeAnswerValue
{
    /// <summary>
    /// Идентификатор ответа
    /// </summary>
    public Guid? Id { get; set; }

    /// <summary>
    /// Номер строки для ответов с типом "Таблица"
    /// </summary>
    public int Row { get; set; }

    /// <summary>
    /// Номер колонки для ответов с типом "Таблица"
    /// </summary>
    public int Column { get; set; }

    /// <summary>
    /// Ответ
    /// </summary>
    public string Value { get; set; }
}
