using System.Collections.Generic;

namespace Print.Application.Contracts.Models;

/// <summary>
/// Three counts are int? and can stay null, which is distinct from 0; the other counts default to
/// 0.
/// </summary>
public class PrintKimStats
{
    public PrintKimStats()
    {
        // Starts empty so callers can add to or enumerate Items without a null check, until the
        // setter assigns another list.
        Items = new List<PrintKimStatItem>();
    }

    /// <summary>
    /// Все кимы
    /// </summary>
    public int UsedKimCount { get; set; }

    /// <summary>
    /// Назначенных кимов
    /// </summary>
    public int? AssignedParticipantCount { get; set; }

    /// <summary>
    /// Выдано в печать
    /// </summary>
    public int? KimsCount { get; set; }

    /// <summary>
    /// Даже в доп печать
    /// </summary>
    public int? AllowedForPrintCount { get; set; }

    /// <summary>
    /// Успешно напечатано
    /// </summary>
    public int TotalSuccessfulCount { get; set; }

    /// <summary>
    /// Неуспешно напечатано
    /// </summary>
    public int TotalUnsuccessfulCount { get; set; }

    /// <summary>
    /// Напечатано успешно
    /// </summary>
    public int SuccessfulPrintedCount { get; set; }

    /// <summary>
    /// Напечатано неуспешно
    /// </summary>
    public int UnsuccessfulPrintCount { get; set; }

    /// <summary>
    /// Напечатано успешно
    /// </summary>
    public int SuccessfulAdditionalPrintedCount { get; set; }

    /// <summary>
    /// Напечатано неуспешно
    /// </summary>
    public int UnsuccessfulAdditionalPrintCount { get; set; }

    /// <summary>
    /// Settable, so a caller can replace the whole list, including with null.
    /// </summary>
    public List<PrintKimStatItem> Items { get; set; }

    /// <summary>
    /// Даден в доп печать
    /// </summary>
    public int AllowForDopPrint { get; set; }
}
