/*
 * Set and blank numbers read from XML attributes; the Set's Number and Variant are strings.
 */
namespace Kege.Domain.Shared.Models.Kim;

public class SetStructure
{
    [XmlAttribute("Number")]
    public string Number { get; set; }
    
    [XmlAttribute("Variant")]
    public string Variant { get; set; }
    
    [XmlElement("Blank")]
    public Blank Blank { get; set; }
}

/// <summary>
/// A blank inside a Set, with its number and its integer position in the set.
/// </summary>
public class Blank
{
    [XmlAttribute("NumInSet")]
    public int NumInSet { get; set; }
    [XmlAttribute("Number")]
    public string Number { get; set; }
}
