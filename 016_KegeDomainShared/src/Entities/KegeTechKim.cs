/*
 * Holds technical check results for one exam module. Id is both the key and the foreign key, so
 * each module has at most one row.
 */
using ExamManagement.Domain.Shared.Entities;

namespace Kege.Domain.Shared.Entities;

public class KegeTechKim
{
    [Key]
    [ForeignKey(nameof(ExamModule))]
    public int Id { get; set; }

    public ExamModule ExamModule { get; set; }
    
    public string QualityDisplay { get; set; }                  
    public string SaveAnswers { get; set; }               
    public string SaveAttachments { get; set; }
    public DateTime UpdateDateTime { get; set; }
}
