using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExamManagement.Domain.Shared.Entities
{
    /// <summary>
    /// The certificate of the token (its container) that is used for a module.
    /// </summary>
    public class TokenCertificate
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public int ExamModuleId { get; set; }
        public string ContainerName { get; set; }
        public string RegNumber { get; set; }
        public string SerialNumber { get; set; }
        public string Thumbprint { get; set; }

        [ForeignKey(nameof(ExamModuleId))]
        public ExamModule ExamModule { get; set; }
    }
}
