using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ExamManagement.Domain.Shared.Entities
{
    /// <summary>
    /// The station's passport: the result of the technical check, the hardware and the software.
    /// </summary>
    public class Passport
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public string Result { get; set; }
        public string TechSpecks { get; set; }
        public string Software { get; set; }
    }
}
