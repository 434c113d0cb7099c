/*
 * Holds Region elements inside a "regions" wrapper element.
 */
namespace Kege.Domain.Shared.Models.Kim;

public class Exam
{
    [XmlArray("regions"), XmlArrayItem("Region")]
    public List<Region> Regions { get; set; }
}
