using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SymmetricKeys.Domain.Shared.Entities;

/// <summary>
/// The key file loaded for an exam module (kept in Files) with the key exchanges taken from it.
/// </summary>
public class SymmetricKey
{
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int Id { get; set; }
    public int ExamModuleId { get; set; }
    public int FileId { get; set; }
    public DateTime LoadDate { get; set; }

    [ForeignKey(nameof(FileId))]
    public FileStorage.Domain.Entities.Files Files { get; set; }
    public ICollection<KeyExchange> KeyExchanges { get; set; } = new List<KeyExchange>();
    public ICollection<KeyAuditorium> KeyAuditoriums { get; set; } = new List<KeyAuditorium>();
}
