/*
 * A cell value with its coordinates; having no XML attributes, its properties map to child
 * elements.
 */
namespace Kege.Domain.Shared.Models.Kim;

public class AnswerValue
{
    public int Row { get; set; }
    
    public int Column { get; set; }
    
    public string Value { get; set; }
}
