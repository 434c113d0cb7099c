/*
 * Links one programming language to a registered software entry through SoftwareId, so one
 * software entry can list many languages.
 */
using Kim.ProtocolEntities.Enums;

namespace Kege.Domain.Shared.Entities;

public class KegeProgrammingLanguage
{
    [Key]
    public int Id { get; set; }

    /// <summary>
    /// The enum is stored as its integer value.
    /// </summary>
    [Column(TypeName = "int")]
    public ProgrammingLanguage ProgrammingLanguage { get; set; }

    public int SoftwareId { get; set; }
    
    [ForeignKey(nameof(SoftwareId))]
    public KegeRegisteredSoftware KegeRegisteredSoftware { get; set; }
}
