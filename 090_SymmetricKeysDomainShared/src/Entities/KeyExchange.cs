using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SymmetricKeys.Domain.Shared.Entities;

/// <summary>
/// The serialized key exchanges of one auditorium of the key.
/// </summary>
public class KeyExchange
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }
    public int SymmetricKeyId { get; set; }
    public int AuditoriumCode { get; set; }
    public int ParticipantCount { get; set; }
    public byte[] Data { get; set; }

    [ForeignKey(nameof(SymmetricKeyId))]
    public SymmetricKey SymmetricKey { get; set; }
}
