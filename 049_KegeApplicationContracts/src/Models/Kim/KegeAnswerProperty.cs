using Kim.Integrations.Enums;

namespace Kege.Application.Contracts.Models.Kim;

/// <inheritdoc />
public class KegeAnswerProperty
{
    /// <summary>
    /// Тип ответа 
    /// </summary>
    public AnswerType AnswerType { get; set; }

    /// <summary>
    /// Количество знаков в ответе
    /// </summary>
    public int Length { get; set; }

    /// <summary>
    /// Тип встроенной цифровой валидации ответа (от 1 до 8)
    /// </summary>
    public int ValidationAnswerType { get; set; }

    /// <summary>
    /// Количество колонок в ответе с типом "Таблица"
    /// </summary>
    public int TableAnswWidth { get; set; }

    /// <summary>
    /// Количество строк в ответе с типом "Таблица"
    /// </summary>
    public int TableAnswHeight { get; set; }
}
