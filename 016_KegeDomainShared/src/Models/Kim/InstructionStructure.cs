/*
 * The PDF page of the instructions, read from the PDFPageNumber attribute.
 */
namespace Kege.Domain.Shared.Models.Kim;

public class InstructionStructure
{
    [XmlAttribute("PDFPageNumber")]
    public int PDFPageNumber { get; set; }
}
