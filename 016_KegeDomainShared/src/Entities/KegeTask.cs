/*
 * One task of a variant, with its number, label, PDF page, answers and answer structure, tied to
 * its KegeKim through KegeKimId.
 */
namespace Kege.Domain.Shared.Entities;

public class KegeTask
{
    public KegeTask()
    {
        // Starting with an empty list lets a new task be counted and iterated without a null
        // check.
        KegeAnswers = new List<KegeAnswer>();
    }
    
    [Key] 
    public Guid Id { get; set; }
    public int Number { get; set; }
    public string Label { get; set; }
    public int PdfPageNumber { get; set; }
    
    [ForeignKey(nameof(KegeKimId))] 
    public Guid KegeKimId { get; set; }

    public KegeKim KegeKim { get; set; }
    public ICollection<KegeAnswer> KegeAnswers { get; set; }
    /// <summary>
    /// The hash and export code read this without a null check, so it must be loaded.
    /// </summary>
    public KegeAnswerStructure AnswerStructure { get; set; }
}
