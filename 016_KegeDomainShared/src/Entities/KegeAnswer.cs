/*
 * Stores one answer value for a task: either the single field answer or one cell of a table
 * answer.
 */
namespace Kege.Domain.Shared.Entities;

public class KegeAnswer
{
    [Key]
    public Guid Id { get; set; }
    /// <summary>
    /// Row and Column are zero-based cell coordinates; the table export looks up its 1-based
    /// positions as (row - 1, col - 1).
    /// </summary>
    public int Row { get; set; }
    public int Column { get; set; }
    public string Value { get; set; }
    
    [ForeignKey(nameof(KegeTaskId))]
    public Guid KegeTaskId { get; set; }
    public KegeTask KegeTask { get; set; }
}
