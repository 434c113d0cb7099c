/*
 * RegisteredSoftware keeps each type and register enum next to its display name.
 * RegisteredSoftwareDto bundles a list of them with a creation time for IKegeSoftware.
 * SoftwareForReport holds only strings, languages included.
 */
using Kim.ProtocolEntities.Enums;

namespace Kege.Application.Contracts.Models.Software;

public class RegisteredSoftware
{
    public int Id { get; set; }
    public RegisterType RegisterType { get; set; }
    public SoftwareTypes SoftwareType { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// These display names sit beside the enum values, so callers can show them without a lookup.
    /// </summary>
    public string SoftwareTypeName { get; set; }
    public string RegisterTypeName { get; set; }
    public string Version { get; set; }
    public List<ProgramLanguageDto> ProgrammingLanguages { get; set; }
}

public class ProgramLanguageDto
{
    public ProgrammingLanguage Language { get; set; }
    public string LanguageName { get; set; }
}

public class SoftwareForReport
{
    public string Name { get; set; }

    public string SoftwareTypeName { get; set; }

    public string Version { get; set; }

    /// <summary>
    /// All languages of one item as a single string, not a list of ProgramLanguageDto.
    /// </summary>
    public string ProgrammingLanguages { get; set; }
}

public class RegisteredSoftwareDto
{
    public List<RegisteredSoftware> Software { get; set; }

    public DateTime CreatedAt { get; set; }
}
