/*
 * The deserialization model of a variant XML document whose root is "Variant", with its Question
 * elements read into Questions. KimNumber, PDF and Attachments are marked XmlIgnore, so they never
 * come from the XML and must be set separately.
 */
using Kim.Integrations.KimInterface;

namespace Kege.Domain.Shared.Models.Kim;

[XmlRoot("Variant")]
public class KimStructure
{
    [XmlIgnore]
    public string KimNumber { get; set; }
    
    [XmlIgnore]
    public byte[] PDF { get; set; }
    
    [XmlIgnore]
    public IVoiceKimWav[] Attachments { get; set; }

    [XmlAttribute("SubjectCode")]
    public int SubjectCode { get; set; }

    [XmlAttribute("VariantCode")]
    public int VariantCode { get; set; }

    /// <summary>
    /// ExamDate stays a string and is not parsed here.
    /// </summary>
    [XmlAttribute("ExamDate")]
    public string ExamDate { get; set; }

    [XmlAttribute("Duration")]
    public int Duration { get; set; }

    [XmlAttribute("OVZDuration")]
    public int OVZDuration { get; set; }

    [XmlElement("Instruction")]
    public InstructionStructure Instruction { get; set; }
    
    [XmlElement("Question")]
    public List<TaskStructure> Questions { get; set; }
}
