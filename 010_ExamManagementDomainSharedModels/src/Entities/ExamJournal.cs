/*
 * Entity for one journal row of a module, with a CreateDate and an IsDeleted flag. The flag marks
 * the journal removed while the row stays until its module is deleted.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExamManagement.Domain.Shared.Entities
{
    public class ExamJournal
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public int ExamModuleId { get; set; }
        public DateTime CreateDate { get; set; }
        public bool IsDeleted { get; set; }

        [ForeignKey(nameof(ExamModuleId))]
        public ExamModule ExamModule { get; set; }
    }
}
