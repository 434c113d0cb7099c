/*
 * The XML form of a task's answer properties read from a KIM package, all held in attributes;
 * unlike KegeAnswerStructure, AnswerType is kept as raw text.
 */
namespace Kege.Domain.Shared.Models.Kim;

public class AnswerStructure
{
    [XmlAttribute("AnswerType")]
    public string AnswerType { get; set; }
    [XmlAttribute("Length")]
    public int Length { get; set; }
    [XmlAttribute(nameof(ValidationAnswerType))]
    public int ValidationAnswerType { get; set; }
    [XmlAttribute(nameof(TableAnswWidth))]
    public int TableAnswWidth { get; set; }
    [XmlAttribute(nameof(TableAnswHeight))]
    public int TableAnswHeight { get; set; }
}
