/*
 * Entity at the centre of the exam data. Each module belongs to one Exam, may have one Passport,
 * and owns its Auditoriums and Checklist items. Those items and most other per-module tables are
 * deleted with it. ModuleType and ExamState are stored as enum integers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ExamManagement.Domain.Shared.Enums;

namespace ExamManagement.Domain.Shared.Entities
{
    public class ExamModule
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public int ExamId { get; set; }
        public ModuleType ModuleType { get; set; }
        public ExamState ExamState { get; set; }
        public bool IsReserve { get; set; }
        public bool IsOvz { get; set; }
        public DateTime? KeyAcitvateDate { get; set; }
        public DateTime? ScanningStartDate { get; set; }
        /// <summary>
        /// Nullable. A unique index on this column lets each passport serve at most one module,
        /// while any number of modules can have none.
        /// </summary>
        public int? PassportId { get; set; }

        [ForeignKey(nameof(ExamId))]
        public Exam Exam { get; set; }
        [ForeignKey(nameof(PassportId))]
        public Passport Passport { get; set; }
        public ICollection<Auditorium> Auditoriums { get; set; } = new List<Auditorium>();
        public ICollection<Checklist> Checklist { get; set; } = new List<Checklist>();
    }
}
