namespace Kege.Application.Contracts.Models;

/// <summary>
/// Информация о зарегестрированном распределении.
/// </summary>
public class KegeKimInfo
{
    /// <summary>
    /// Идентификатор распределения.
    /// </summary>
    public Guid KegeKimId { get; set; }

    /// <summary>
    /// Регистрационный номер.
    /// </summary>
    public string? RegNumber { get; set; }

    /// <summary>
    /// Номер КИМ.
    /// </summary>
    public string? KimNumber { get; set; }

    /// <summary>
    /// Номер варианта.
    /// </summary>
    public int Variant { get; set; }

    /// <summary>
    /// Дата согласия на обработку персональных данных.
    /// </summary>
    public DateTime? AgreementDate { get; set; }

    /// <summary>
    /// Признак завершения экзамена.
    /// </summary>
    public bool IsFinished { get; set; }

    /// <summary>
    /// Дата и время начала выполнения.
    /// </summary>
    public DateTime? StartExamDate { get; set; }

    /// <summary>
    /// Дата и время завершения выполнения.
    /// </summary>
    public DateTime? FinishExamDate { get; set; }
}
