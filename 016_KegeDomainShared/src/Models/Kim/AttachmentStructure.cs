/*
 * A task attachment read from XML attributes: its number, file reference, file name and MD5.
 */
namespace Kege.Domain.Shared.Models.Kim;

public class AttachmentStructure
{
    [XmlAttribute("Number")]
    public int Number { get; set; }
    [XmlAttribute("File")]
    public string File { get; set; }
    [XmlAttribute("FileName")]
    public string FileName { get; set; }
    [XmlAttribute("Md5")]
    public string Md5 { get; set; }
}
