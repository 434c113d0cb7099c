namespace Kege.Application.Contracts.Models;

/// <inheritdoc />
public class KegeExamExportItem
{
    /// <summary>
    /// Регистрационный номер участника
    /// </summary>
    public string? BrNumber { get; set; }

    /// <summary>
    /// Номер КИМ
    /// </summary>
    public string? KimNumber { get; set; }

    /// <summary>
    /// Дата и время окончания работы участника
    /// </summary>
    public DateTime? EndExamDateTime { get; set; }

    /// <summary>
    /// Контрольная сумма ответов
    /// </summary>
    public string? HashSum { get; set; }

    /// <summary>
    /// Количество ответов
    /// </summary>
    public int AnswerCount { get; set; }

    /// <summary>
    /// Время сохранения файла ответов
    /// </summary>
    public DateTime? SaveDateTime { get; set; }
}
