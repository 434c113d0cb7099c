/*
 * Participant entry under the exam's persons element. The constructor sets Records to an empty
 * list and Tag to an empty string, so both elements are written even when never assigned.
 */
using System.Xml.Serialization;

namespace Voice.Domain.Shared.Models.Export;

public class Person
{
    public Person()
    {
        Records = new();
        Tag = string.Empty;
    }

    [XmlElement("kim")]
    public string KimNumber { get; set; }

    [XmlElement("variant")]
    public int VariantNumber { get; set; }

    [XmlElement("special")]
    [XmlIgnore]
    public string SpecialStr => Special ? "True" : "False";

    [XmlIgnore]
    public bool Special { get; set; }

    [XmlElement("tag")]
    public string Tag { get; set; }

    [XmlArray("records")]
    [XmlArrayItem("record")]
    public List<Record> Records { get; set; }
}
