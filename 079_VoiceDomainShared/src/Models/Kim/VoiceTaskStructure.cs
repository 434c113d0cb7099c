using Kim.Integrations.Enums;

namespace Voice.Domain.Shared.Models.Kim;

/// <summary>
/// Задание КИМа
/// </summary>
public class VoiceTaskStructure
{
    /// <summary>
    /// Номер задания
    /// </summary>
    public int Number { get; set; }

    /// <summary>
    /// Тип задания
    /// </summary>
    public TaskType Type { get; set; }

    /// <summary>
    /// Наименоание задания из PDF
    /// </summary>
    public string Label { get; set; }

    /// <summary>
    /// Описание подзаданий задания
    /// </summary>
    public List<VoiceTaskItemStructure> TaskItems { get; set; }
}
