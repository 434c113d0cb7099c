/*
 * One answer file entry, written as Md5 and Name attributes on its XML element.
 */
namespace Kege.Domain.Shared.Models.Export;

public class AnswerFile
{
    [XmlAttribute("Md5")]
    public string Md5 { get; set; }

    [XmlAttribute("Name")]
    public string Name { get; set; }
}
