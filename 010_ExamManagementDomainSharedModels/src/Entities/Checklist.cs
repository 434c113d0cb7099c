using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExamManagement.Domain.Shared.Enums;

namespace ExamManagement.Domain.Shared.Entities
{
    /// <summary>
    /// One item of a module's checklist; the station-wide item (the system time check) has no module.
    /// </summary>
    public class Checklist
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public int? ExamModuleId { get; set; }
        public ChecklistItemType ChecklistItemType { get; set; }
        public bool Completed { get; set; }

        [ForeignKey(nameof(ExamModuleId))]
        public ExamModule ExamModule { get; set; }
    }
}
