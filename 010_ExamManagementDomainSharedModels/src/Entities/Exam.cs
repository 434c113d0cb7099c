/*
 * Entity for an exam inside a loaded internet package, owning its ExamModules. Deleting the
 * package cascades to its exams and their modules.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExamManagement.Domain.Shared.Entities
{
    public class Exam
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public int InternetPackageId { get; set; }
        /// <summary>
        /// Stored separately from InternetPackage.SubjectCode; nothing in the model or schema keeps
        /// the two equal.
        /// </summary>
        public int SubjectCode { get; set; }
        public DateTime ExamDate { get; set; }

        [ForeignKey(nameof(InternetPackageId))]
        public InternetPackage InternetPackage { get; set; }
        public ICollection<ExamModule> ExamModules { get; set; } = new List<ExamModule>();
    }
}
