/*
 * Maps an XML document whose Softwares root holds Software elements, each with Category, Name and
 * VersionRequired attributes. SoftwareSettings groups Software items by type and adds options for
 * drop-down lists.
 */
using System.Xml.Serialization;
using Kim.ProtocolEntities.Enums;

namespace Kege.Application.Contracts.Models.Software;

[XmlRoot("Softwares")]
public class Softwares
{
    /// <summary>
    /// XmlElement on the list puts each Software element directly under the root, with no wrapper
    /// element.
    /// </summary>
    [XmlElement("Software")]
    public List<Software> Items { get; set; }
}

public class Software
{
    /// <summary>
    /// XmlSerializer reads the attribute text as a SoftwareTypes member, so values that match no
    /// member fail deserialization.
    /// </summary>
    [XmlAttribute]
    public SoftwareTypes Category { get; set; }

    [XmlAttribute]
    public string Name { get; set; }

    [XmlAttribute]
    public bool VersionRequired { get; set; }
}

public class SoftwareSettings
{
    public Dictionary<SoftwareTypes, List<Software>> SoftwareOptions { get; set; }

    public List<SoftwareTypeOption> SoftwareTypeOptions { get; set; }

    public List<ProgrammingLanguageOption> ProgrammingLanguageOptions { get; set; }
}

// Опции типов ПО для выпадающего списка
public class SoftwareTypeOption
{
    public string Name { get; set; }
    public SoftwareTypes Value { get; set; }
}

// Опции языков программирования для выпадающего списка
public class ProgrammingLanguageOption
{
    public string Name { get; set; }
    public ProgrammingLanguage Value { get; set; }
}
