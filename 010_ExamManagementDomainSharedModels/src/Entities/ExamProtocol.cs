/*
 * Entity for a module's protocol, keeping its own ModuleType beside ExamModuleId, an EndExamReason
 * and an IsDeleted flag; the row is deleted with its module.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExamManagement.Domain.Shared.Enums;
using Kim.Common.Infrastructure.Enums;

namespace ExamManagement.Domain.Shared.Entities
{
    public class ExamProtocol
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public int ExamModuleId { get; set; }
        public ModuleType ModuleType { get; set; }
        /// <summary>
        /// Enum from Kim.Common.Infrastructure.Enums, stored as its integer value.
        /// </summary>
        public EndExamReason EndExamReason { get; set; }
        public DateTime CreateDate { get; set; }
        public bool IsDeleted { get; set; }

        [ForeignKey(nameof(ExamModuleId))]
        public ExamModule ExamModule { get; set; }
    }
}
