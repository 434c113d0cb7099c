/*
 * An XML document with root element "Root" that lists its AnswerFile elements directly, with no
 * wrapper element.
 */
namespace Kege.Domain.Shared.Models.Export;

[XmlRoot("Root")]
public class AnswerPack
{
    public AnswerPack()
    {
        Items = new List<AnswerFile>();
    }
    
    [XmlElement("AnswerFile")]
    public List<AnswerFile> Items { get; set; }
}
