/*
 * Entity holding one certificate's bytes in Data, linked to its package through
 * CertificatePackageId. The Certificates table deletes these rows together with their package.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExamManagement.Domain.Shared.Entities
{
    public class Certificate
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public int CertificatePackageId { get; set; }
        public byte[] Data { get; set; }

        [ForeignKey(nameof(CertificatePackageId))]
        public CertificatePackage CertificatePackage { get; set; }
    }
}
