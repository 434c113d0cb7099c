/*
 * Entity for an auditorium of one exam module, stored in Auditoriums and deleted with its module.
 * Code is nullable, so a row can be stored without a code.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExamManagement.Domain.Shared.Entities
{
    public class Auditorium
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public int ExamModuleId { get; set; }
        public int? Code { get; set; }

        [ForeignKey(nameof(ExamModuleId))]
        public ExamModule ExamModule { get; set; }
    }
}
