/*
 * Entity for a certificate package header with RegionCode, PackageDateTime, Md5 and FileName. Its
 * Certificates collection starts as an empty list, so adding to a new package needs no null check.
 * The certificate rows are removed with the package.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExamManagement.Domain.Shared.Entities
{
    public class CertificatePackage
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public int RegionCode { get; set; }
        public DateTime PackageDateTime { get; set; }
        public string Md5 { get; set; }
        public string FileName { get; set; }

        public ICollection<Certificate> Certificates { get; set; } = new List<Certificate>();
    }
}
