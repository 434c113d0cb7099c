/*
 * One Question element of a variant, with its number, label, page, answer properties and repeated
 * Attachment elements.
 */
namespace Kege.Domain.Shared.Models.Kim;

public class TaskStructure
{
    /// <summary>
    /// Having no XML attribute, this list is read from an AnswerValue element that wraps
    /// AnswerValue items.
    /// </summary>
    public List<AnswerValue> AnswerValue { get; set; }
    
    [XmlAttribute("Number")]
    public int Number { get; set; }
    [XmlAttribute("Label")]
    public string Label { get; set; }
    [XmlAttribute("PDFPageNumber")]
    public int PDFPageNumber { get; set; }
    
    [XmlElement("AnswerProperty")]
    public AnswerStructure AnswerProperty { get; set; }

    [XmlElement("Attachment")] 
    public List<AttachmentStructure> Attachments { get; set; }
}
