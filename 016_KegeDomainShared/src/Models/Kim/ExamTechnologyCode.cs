/*
 * An intermediate XML level that holds one Exam element.
 */
namespace Kege.Domain.Shared.Models.Kim;

public class ExamTechnologyCode
{
    [XmlElement("Exam")]
    public Exam Exam { get; set; }
}
