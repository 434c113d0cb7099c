/*
 * A registered software entry with its register type, software type, name and version, plus the
 * programming languages that point to it through SoftwareId.
 */
using Kim.ProtocolEntities.Enums;

namespace Kege.Domain.Shared.Entities;

public class KegeRegisteredSoftware
{
    [Key]
    public int Id { get; set; }
    /// <summary>
    /// Both enums are stored as integer columns.
    /// </summary>
    [Column(TypeName = "int")]
    public RegisterType RegisterType { get; set; }
    [Column(TypeName = "int")]
    public SoftwareTypes SoftwareType { get; set; }
    public string Name { get; set; }
    public string Version { get; set; }
    /// <summary>
    /// Defaults to the local time at construction.
    /// </summary>
    public DateTime CreatedAt { get; set; } = DateTime.Now;
    
    public ICollection<KegeProgrammingLanguage> ProgrammingLanguages { get; set; }
}
