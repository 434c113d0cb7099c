/*
 * One region element holding a single Set element.
 */
namespace Kege.Domain.Shared.Models.Kim;

public class Region
{
    [XmlElement("Set")]
    public SetStructure Set { get; set; }
}
