namespace Kege.Application.Contracts.Models.Kim;

/// <inheritdoc />
public class KegeKimStructure
{
    /// <summary>
    /// Номер пакета заданий
    /// </summary>
    public string? KimNumber { get; set; }

    /// <summary>
    /// Код предмета
    /// </summary>
    public int SubjectCode { get; set; }

    /// <summary>
    /// Номер варианта (01 или 02)
    /// </summary>
    public int VariantCode { get; set; }

    /// <summary>
    /// Дата проведения
    /// </summary>
    public string? ExamDate { get; set; }

    /// <summary>
    /// Время выполнения экзаменационной работы (в минутах)
    /// </summary>
    public int Duration { get; set; }

    /// <summary>
    /// Время на выполнение работы в ОВЗ (в минутах)
    /// </summary>
    public int OVZDuration { get; set; }

    /// <summary>
    /// Информация об инструкции
    /// </summary>
    public KegeInstructionStructure Instruction { get; set; } = null!;

    /// <summary>
    /// Информация о заданиях и их вложениях
    /// </summary>
    public List<KegeTaskStructure> Questions { get; set; }
}
