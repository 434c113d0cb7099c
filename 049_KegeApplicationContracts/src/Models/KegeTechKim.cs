namespace Kege.Application.Contracts.Models;

/// <inheritdoc />
public class KegeTechKim
{
    /// <summary>
    /// Идентификатор технического КИМа
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// Качество изображения (0-100%)
    /// </summary>
    public string QualityDisplay { get; set; } = null!;

    /// <summary>
    /// Сохранять ответы
    /// </summary>
    public string SaveAnswers { get; set; } = null!;

    /// <summary>
    /// Сохранять вложения
    /// </summary>
    public string SaveAttachments { get; set; } = null!;

    /// <summary>
    /// Дата и время обновления
    /// </summary>
    public DateTime UpdateDateTime { get; set; }
}
