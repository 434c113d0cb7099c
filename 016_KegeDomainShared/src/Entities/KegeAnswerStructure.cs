/*
 * Stores the shape of a task's answer. Its key is also the foreign key to KegeTask, so each task
 * has at most one structure, and that structure shares the task's Id.
 */
using Kim.Integrations.Enums;

namespace Kege.Domain.Shared.Entities;

public class KegeAnswerStructure
{
    [Key]
    [ForeignKey(nameof(KegeTask))]
    public Guid Id { get; set; }
    public AnswerType AnswerType { get; set; }
    public int Length { get; set; }
    public int ValidationAnswerType { get; set; }
    /// <summary>
    /// When both are zero, the checksum treats the task as a single field answer.
    /// </summary>
    public int TableAnswWidth { get; set; }
    public int TableAnswHeight { get; set; }

    public KegeTask KegeTask { get; set; }
}
