/*
 * Persists one exam variant assigned to an exam module, with its numbers, its tasks and their
 * answers, the exam start and finish times, and the name, size and time of the saved answer file.
 */
using ExamManagement.Domain.Shared.Entities;

namespace Kege.Domain.Shared.Entities;

public class KegeKim
{
    [Key]
    public Guid Id { get; set; }
    
    public int ExamModuleId { get; set; }
    public string BrNumber { get; set; }
    public string KimNumber { get; set; }
    public int VariantNumber { get; set; }
    public ICollection<KegeTask> KegeTasks { get; set; }

    /// <summary>
    /// Null until set; WorkstationExam writes it as "dd.MM.yyyy HH:mm:ss", or as an empty string
    /// when it is null.
    /// </summary>
    public DateTime? AgreementDate { get; set; }

    public bool IsFinished { get; set; }
    
    public DateTime? StartExamDate { get; set; }

    public DateTime? FinishExamDate { get; set; }
    
    public DateTime? SaveDateTime { get; set; }
    public string SaveFileName { get; set; }
    public int? SaveFileSize { get; set; }
    
    /// <summary>
    /// Defaults to the local time at which the object is constructed.
    /// </summary>
    public DateTime CreateDateTime { get; set; } = DateTime.Now; 
    
    [ForeignKey(nameof(ExamModuleId))]
    public virtual ExamModule ExamModule { get; set; }
}
