/*
 * The root "Order" of the chain ExamTechnologyCode, Exam, Region, Set, Blank.
 */
namespace Kege.Domain.Shared.Models.Kim;

[XmlRoot("Order")]
public class OrderStructure
{
    [XmlElement("ExamTechnologyCode")]
    public ExamTechnologyCode ExamTechnologyCode { get; set; }
}
