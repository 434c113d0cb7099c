/*
 * Entity at the root of the exam hierarchy: each package owns its Exams, the exams own their
 * modules, and deleting a package cascades down through all of them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Scheduler.Core.Enums;

namespace ExamManagement.Domain.Shared.Entities
{
    /// <summary>
    /// A loaded full (internet) package: the file is kept in the package folder, found by its MD5.
    /// </summary>
    public class InternetPackage
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public int RegionCode { get; set; }
        public int SubjectCode { get; set; }
        public string SubjectName { get; set; }
        /// <summary>
        /// SubjectType and BlankSetType come from Scheduler.Core.Enums and are stored as integers.
        /// </summary>
        public SubjectType SubjectType { get; set; }
        public BlankSetType BlankSetType { get; set; }
        public DateTime ExamDate { get; set; }
        /// <summary>
        /// Plain text with no unique constraint in the schema.
        /// </summary>
        public string PackageHash { get; set; }
        public int PackageCount { get; set; }
        public int KimCount { get; set; }
        public bool IsReserve { get; set; }
        public string FileName { get; set; }
        public DateTime LoadDate { get; set; }

        public ICollection<Exam> Exams { get; set; } = new List<Exam>();
    }
}
