/*
 * Database entity for one auditorium row of a symmetric key, linked through SymmetricKeyId, with
 * its code, subject and participant count; the database generates Id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SymmetricKeys.Domain.Shared.Entities;

public class KeyAuditorium
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }
    public int SymmetricKeyId { get; set; }
    public int Code { get; set; }
    public int SubjectCode { get; set; }
    public int ParticipantCount { get; set; }

    [ForeignKey(nameof(SymmetricKeyId))]
    public SymmetricKey SymmetricKey { get; set; }
}
